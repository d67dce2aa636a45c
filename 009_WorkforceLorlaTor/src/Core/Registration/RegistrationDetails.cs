/*
 * The details of the program's registration: who it is registered to, what it is licensed for,
 * when it expires, and the registration code that must match these details.
 */
using System;
using System.Globalization;

namespace Workforce.LorlaTor.Core.Registration
{
    public class RegistrationDetails
    {
        public RegistrationDetails()
        {
            GroupName = string.Empty;
            RegistrationCode = string.Empty;
        }

        public int ClientId { get; set; }
        public string GroupName { get; set; }
        public int MaximumEmployeeCount { get; set; }
        public int MaximumSiteCount { get; set; }
        public int MaximumKioskCount { get; set; }
        public int MaximumWorkstationCount { get; set; }
        public bool IsIntegratedWithSolvevio { get; set; }
        public bool IsAuctionsEnabled { get; set; }
        public PayrollInterfaceType PayrollInterface { get; set; }
        public ValidationCycle ValidationCycle { get; set; }

        /// <summary>
        /// The last day of the registration, in universal time; DateTime.MinValue for a new
        /// registration.
        /// </summary>
        public DateTime ExpiryDate { get; set; }

        public string RegistrationCode { get; set; }

        /// <summary>
        /// True once the expiry date, in local time, is before today; a new registration without
        /// an expiry date counts as expired.
        /// </summary>
        public bool IsExpired
        {
            get { return (ExpiryDate.ToLocalTime() - DateTime.Today).Days < 0; }
        }

        /// <summary>
        /// Reads the details the registration server sends: fields separated by ';', each written
        /// as Name=Value, named as the registration settings are (GroupName, MaxEmployeeCount,
        /// MaxSiteCount, MaxKioskCount, MaxWorkstationCount, SolvevioIntegration,
        /// IsAuctionsEnabled, PayrollInterface, ValidationCycle, ExpiryDate). Unknown fields are
        /// passed over; the client id and registration code are not part of the reply.
        /// </summary>
        public static RegistrationDetails Parse(string text)
        {
            if (text == null) throw new ArgumentNullException("text");

            RegistrationDetails result = new RegistrationDetails();

            foreach (string field in text.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int index = field.IndexOf('=');
                if (index < 0) continue;

                string name = field.Substring(0, index).Trim();
                string value = field.Substring(index + 1).Trim();

                switch (name.ToUpperInvariant())
                {
                    case "GROUPNAME":
                        result.GroupName = value;
                        break;
                    case "MAXEMPLOYEECOUNT":
                        result.MaximumEmployeeCount = int.Parse(value, CultureInfo.InvariantCulture);
                        break;
                    case "MAXSITECOUNT":
                        result.MaximumSiteCount = int.Parse(value, CultureInfo.InvariantCulture);
                        break;
                    case "MAXKIOSKCOUNT":
                        result.MaximumKioskCount = int.Parse(value, CultureInfo.InvariantCulture);
                        break;
                    case "MAXWORKSTATIONCOUNT":
                        result.MaximumWorkstationCount = int.Parse(value, CultureInfo.InvariantCulture);
                        break;
                    case "SOLVEVIOINTEGRATION":
                        result.IsIntegratedWithSolvevio = ParseFlag(value);
                        break;
                    case "ISAUCTIONSENABLED":
                        result.IsAuctionsEnabled = ParseFlag(value);
                        break;
                    case "PAYROLLINTERFACE":
                        result.PayrollInterface = (PayrollInterfaceType)int.Parse(value, CultureInfo.InvariantCulture);
                        break;
                    case "VALIDATIONCYCLE":
                        result.ValidationCycle = (ValidationCycle)int.Parse(value, CultureInfo.InvariantCulture);
                        break;
                    case "EXPIRYDATE":
                        result.ExpiryDate = DateTime.Parse(value, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal);
                        break;
                }
            }

            return result;
        }

        /// <summary>
        /// "1" and "true" (any case) are set; anything else is not.
        /// </summary>
        private static bool ParseFlag(string value)
        {
            return value == "1" || string.Equals(value, "true", StringComparison.OrdinalIgnoreCase);
        }
    }
}
