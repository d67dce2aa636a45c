namespace Workforce.LorlaTor.Services.Imports.Employees
{
    /// <summary>
    /// Error codes an EmployeeImportException carries, one per kind of problem found while
    /// converting an import record into an employee; the values are those of the error ids
    /// declared on EmployeeImportException.
    /// </summary>
    public static class EmployeeImportMessages
    {
        public const int MissingEmployeePayrollCode = EmployeeImportException.MissingEmployeePayrollCodeError;
        public const int MissingSitePayrollCode = EmployeeImportException.MissingSiteCodeError;
        public const int EmployeeDefaultAreaNotFound = EmployeeImportException.DefaultAreaCodeError;
        public const int EmployeeTypeNotFound = EmployeeImportException.EmployeeTypeError;
        public const int WorkingHoursNotFound = EmployeeImportException.WorkingHoursError;
        public const int WageAwardNotFound = EmployeeImportException.WageAwardError;
        public const int RetrieveCalendar = EmployeeImportException.CalendarError;
        public const int TaxScaleNotFound = EmployeeImportException.DefaultTaxScaleError;
        public const int WorkTypeNotFound = EmployeeImportException.WorkTypeError;
        public const int MissingRequiredField = EmployeeImportException.MissingEmployeeDataError;
    }
}
