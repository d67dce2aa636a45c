namespace Workforce.LorlaTor.Services.PayrollInterfaces.InfoTel
{
    using Workforce.LorlaTor.Core;
    using Workforce.LorlaTor.Services.PayrollInterfaces;

    /// <summary>
    /// Identification record for the InfoTel interface.
    /// </summary>
    public class InfoTelIdentification : IPayrollIdentification
    {
        /// <summary>
        /// Gets the application id.
        /// </summary>
        /// <value>The app id.</value>
        public int ApplicationId
        {
            get { return 16; }
        }

        /// <summary>
        /// Gets the application code.
        /// </summary>
        /// <value>The app code.</value>
        public string ApplicationCode
        {
            get { return "InfoTel"; }
        }

        /// <summary>
        /// Gets the name of the interface.
        /// </summary>
        /// <value>The name.</value>
        public string Name
        {
            get { return "InfoTel"; }
        }

        /// <summary>
        /// Gets a value indicating whether [allow manual code setup].
        /// </summary>
        /// <value><c>true</c> if [allow manual code setup]; otherwise, <c>false</c>.</value>
        public bool AllowManualCodeSetup
        {
            get { return true; }
        }

        /// <summary>
        /// Gets a value indicating whether [create summary data].
        /// </summary>
        /// <value><c>true</c> if [create summary data]; otherwise, <c>false</c>.</value>
        public bool CreateSummaryData
        {
            get { return true; }
        }
    }
}
