/*
 * Checks payroll codes against per-interface length limits and keeps a message describing the last
 * failure. Subclasses pass the department, pay item, wage rate and employee limits to the
 * constructor, while the entitlement limit is fixed at 6. Every IsValid method first clears
 * LastError and then sets it only when the check fails. As a result, LastError describes only the
 * most recent call and is empty after a success. The entitlement code needs at least one
 * character, but the other codes may be empty.
 */
namespace Workforce.LorlaTor.Services.PayrollInterfaces.Validator
{
    using System.Globalization;
    using Workforce.LorlaTor.Core;

    public abstract class BaseCodeValidator : IPayrollCodeValidator
    {
        private int maxDepartmentCodeLength = 0;
        private int maxPayItemCodeLength = 0;
        private int maxWageRateCodeLength = 0;
        private int maxEmployeeCodeLength = 0;
        /// <summary>
        /// The constructor does not set this field, so every subclass shares this entitlement
        /// limit.
        /// </summary>
        private int maxEntitlementCodeLength = 6;

        /// <summary>
        /// Each IsValid method writes this field, and LastError reads it.
        /// </summary>
        private string m_lastError = string.Empty;

        protected BaseCodeValidator(int maximumDepartmentLength, int maximumPayItemLength, int maximumWageRateCodeLength, int maximumEmployeeCodeLength)
        {
            maxDepartmentCodeLength = maximumDepartmentLength;
            maxPayItemCodeLength = maximumPayItemLength;
            maxWageRateCodeLength = maximumWageRateCodeLength;
            maxEmployeeCodeLength = maximumEmployeeCodeLength;
        }
        
        public int MaximumDepartmentCodeLength
        {
            get
            {
                return maxDepartmentCodeLength;
            }
        }

        public int MaximumWageRateCodeLength
        {
            get
            {
                return maxWageRateCodeLength;
            }
        }

        public int MaximumEmployeeCodeLength
        {
            get
            {
                return maxEmployeeCodeLength;
            }
        }

        public int MaximumPayItemCodeLength
        {
            get
            {
                return maxPayItemCodeLength;
            }
        }

        /// <summary>
        /// Checks for a length between 1 and 6, so an empty code fails with a message saying the
        /// field is required.
        /// </summary>
        public virtual bool IsValidEntitlementCode(string entitlementCode)
        {
            m_lastError = string.Empty;
            int maxCodeLength = maxEntitlementCodeLength;

            if (!StringUtilities.IsWithinLength(entitlementCode, 1, maxCodeLength))
            {
                // The message is formatted with the current culture, and the embedded \n splits it
                // over two lines.
                m_lastError = string.Format(CultureInfo.CurrentCulture, "Entitlement code is a required field\nPlease provide some text, no longer than {0} characters", maxCodeLength);
                return false;
            }

            return true;
        }

        public string LastError
        {
            get
            {
                return m_lastError;
            }
        }

        /// <summary>
        /// A minimum of 0 lets an empty department code pass, and only an overlong one fails: for
        /// example, 6 characters against InfoTel's limit of 5.
        /// </summary>
        public virtual bool IsValidDepartmentCode(string departmentCode)
        {
            m_lastError = string.Empty;
            int maxCodeLength = maxDepartmentCodeLength;

            // Department code is not a required field.
            if (!StringUtilities.IsWithinLength(departmentCode, 0, maxCodeLength))
            {
                m_lastError = string.Format(CultureInfo.CurrentCulture, "Department code is too long.\nPlease provide some text, no longer than {0} characters.", maxCodeLength);
                return false;
            }

            return true;
        }

        /// <summary>
        /// The pay item code is optional in the same way, and with InfoTel's limit a code of 31
        /// characters or more is rejected.
        /// </summary>
        public virtual bool IsValidItemCode(string itemCode)
        {
            m_lastError = string.Empty;
            int maxCodeLength = maxPayItemCodeLength;

            // Item code is not a required field.
            if (!StringUtilities.IsWithinLength(itemCode, 0, maxCodeLength))
            {
                m_lastError = string.Format(CultureInfo.CurrentCulture, "Payroll code is too long.\nPlease provide some text, no longer than {0} characters.", maxCodeLength);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Takes the wage rate code itself, not a numeric rate. Up to the configured maximum of
        /// characters is accepted, and InfoTel allows 6.
        /// </summary>
        public virtual bool IsValidWageRate(string wageRate)
        {
            m_lastError = string.Empty;
            int maxCodeLength = maxWageRateCodeLength;

            // Wage rate code is not a required field.
            if (!StringUtilities.IsWithinLength(wageRate, 0, maxCodeLength))
            {
                m_lastError = string.Format(CultureInfo.CurrentCulture, "Wagerate code is too long.\nPlease provide some text, no longer than {0} characters.", maxCodeLength);
                return false;
            }

            return true;
        }

        public virtual bool IsValidEmployeeCode(string employeeCode)
        {
            m_lastError = string.Empty;
            int maxCodeLength = maxEmployeeCodeLength;

            // This follows the same rule as the other optional codes: an empty code passes and one
            // longer than the maximum fails.
            if (!StringUtilities.IsWithinLength(employeeCode, 0, maxCodeLength))
            {
                m_lastError = string.Format(CultureInfo.CurrentCulture, "Employee code is too long.\nPlease provide some text, no longer than {0} characters.", maxCodeLength);
                return false;
            }

            return true;
        }
    }
}
