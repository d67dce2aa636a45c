using System;

namespace Workforce.LorlaTor.Services.Imports.Employees
{
    /// <summary>
    /// exception class used to indicate a problem with the data
    /// </summary>
    public class EmployeeImportException : Exception
    {
        /// <summary>
        /// Missing Employee Code error id
        /// </summary>
        public const int MissingEmployeePayrollCodeError = 1;

        /// <summary>
        /// Missing Site Code error id
        /// </summary>
        public const int MissingSiteCodeError = 2;

        /// <summary>
        /// Default Area error id
        /// </summary>
        public const int DefaultAreaCodeError = 3;

        /// <summary>
        /// Employee Type error id
        /// </summary>
        public const int EmployeeTypeError = 4;

        /// <summary>
        /// Working Hours error id
        /// </summary>
        public const int WorkingHoursError = 5;

        /// <summary>
        /// Wages Award error id
        /// </summary>
        public const int WageAwardError = 6;

        /// <summary>
        /// Calendar error id
        /// </summary>
        public const int CalendarError = 7;

        /// <summary>
        /// Tax Scale error id
        /// </summary>
        public const int DefaultTaxScaleError = 8;

        /// <summary>
        /// WorkType error id
        /// </summary>
        public const int WorkTypeError = 9;

        public const int MissingEmployeeDataError = 10;

        /// <summary>
        /// error code
        /// </summary>
        private int mErrorCode;

        /// <summary>
        /// Employee Code
        /// </summary>
        private string mEmployeeCode;

        public EmployeeImportException()
            : this(0)
        {
            // no-op
        }

        public EmployeeImportException(int errorCode)
        {
            mErrorCode = errorCode;
            mEmployeeCode = string.Empty;
        }

        public EmployeeImportException(int errorCode, string message)
            : this(errorCode, string.Empty, message)
        {
            // no-op
        }

        public EmployeeImportException(int errorCode, string employeeCode, string message)
            : base(message)
        {
            mErrorCode = errorCode;
            mEmployeeCode = employeeCode;
        }

        public EmployeeImportException(int errorCode, string employeeCode, string message, Exception innerException)
            : base(message, innerException)
        {
            mErrorCode = errorCode;
            mEmployeeCode = employeeCode;
        }

        public EmployeeImportException(int errorCode, string message, Exception innerException)
            : this(errorCode, string.Empty, message, innerException)
        {
            // no-op
        }

        /// <summary>
        /// error code indicates what the problem is with regards to the data
        /// </summary>
        public int ErrorCode
        {
            get { return mErrorCode; }
        }

        /// <summary>
        /// Employee Code
        /// </summary>
        public string EmployeeCode
        {
            get { return mEmployeeCode; }
        }
    }
}
