/*
 * Edits the product registration. Stored registration settings are read into a RegistrationDetails
 * object, pushed into an IRegistrationView, and written back to the configuration when the view's
 * Display returns true. The view reports each field edit through the Change* methods, which update
 * that shared object except while SetView is filling the view. AutomaticDownload can replace the
 * object with details fetched over HTTP for a client id and key. A registration counts as valid
 * when it has not expired and its code matches the one derived from its details.
 */
using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Core.Registration;
using Workforce.Views.Interfaces;
using RENDALOR.Configuration;
using RENDALOR.Security;
using System.Drawing;

namespace Workforce.Views.Presenters
{
    public class RegistrationPresenter : IDisposable
    {
        private SecurityManager m_securityManager;
        private IConfiguration m_configuration;
        private IRegistrationView m_view;
        /// <summary>
        /// Working copy of the registration shown in the view. AutomaticDownload replaces it
        /// wholesale; LoadRegistration and the Change* methods fill it in place.
        /// </summary>
        private RegistrationDetails m_rego;
        /// <summary>
        /// True only while SetView copies m_rego into the view. The Change* methods ignore calls
        /// during that time, so values set on the view during the copy are not written back into
        /// m_rego.
        /// </summary>
        private bool m_updating = false;

        /// <summary>
        /// All three arguments are required, or ArgumentNullException is thrown. The details start
        /// empty until Display loads them from configuration.
        /// </summary>
        public RegistrationPresenter(IRegistrationView view, IConfiguration config, SecurityManager securityManaer)
        {
            if (view == null)
                throw new ArgumentNullException("view");
            if (config == null)
                throw new ArgumentNullException("config");
            if (securityManaer == null)
                throw new ArgumentNullException("securityManager");

            m_securityManager = securityManaer;
            m_view = view;
            m_configuration = config;
            m_rego = new RegistrationDetails();
        }

        /// <summary>
        /// Disposes the view passed to the constructor, so the presenter owns it.
        /// </summary>
        public void Dispose()
        {
            m_view.Dispose();
        }

        /// <summary>
        /// The view is attached before LoadRegistration and SetView run. DetachPresenter runs in
        /// finally even if loading or the dialog throws. Returns false when the dialog is not
        /// accepted.
        /// </summary>
        public bool Display()
        {
            m_view.AttachPresenter(this);
            try
            {
                LoadRegistration();
                SetView();

                if (m_view.Display())
                {
                    // Details are saved before the validity check, so an expired or mismatched
                    // registration is still written to configuration and the caller learns of it
                    // only through the false return.
                    SaveRegistrationDetails();
                    // Expiry is tested first, so ValidateRegistration runs only for unexpired
                    // details.
                    return !m_rego.IsExpired && ValidateRegistration();
                }

                return false;
            }
            finally
            {
                m_view.DetachPresenter();
            }
        }

        /// <summary>
        /// Each Change* method copies one edited field into m_rego unless SetView is running; none
        /// of them checks the value or refreshes the view.
        /// </summary>
        public void ChangeGroupName(string groupName)
        {
            if (!m_updating)
                m_rego.GroupName = groupName;
        }

        public void ChangeEmployeeCount(int count)
        {
            if (!m_updating)
                m_rego.MaximumEmployeeCount = count;
        }

        public void ChangeKioskCount(int count)
        {
            if (!m_updating)
                m_rego.MaximumKioskCount = count;
        }

        public void ChangeSiteCount(int count)
        {
            if (!m_updating)
                m_rego.MaximumSiteCount = count;
        }

        public void ChangeWorkstationCount(int count)
        {
            if (!m_updating)
                m_rego.MaximumWorkstationCount = count;
        }

        public void ChangePayrollInterface(PayrollInterfaceType payrollInterface)
        {
            if (!m_updating)
                m_rego.PayrollInterface = payrollInterface;
        }

        public void ChangeValidationCycle(ValidationCycle validationCycle)
        {
            if (!m_updating)
                m_rego.ValidationCycle = validationCycle;
        }

        public void ChangeSolvevioIntegration(bool integration)
        {
            if (!m_updating)
                m_rego.IsIntegratedWithSolvevio = integration;
        }

        public void ChangeAuctionsEnabled(bool isAuctionsEnabled)
        {
            if (!m_updating)
            {
                m_rego.IsAuctionsEnabled = isAuctionsEnabled;
            }
        }

        public void ChangeClientId(int clientId)
        {
            if (!m_updating)
                m_rego.ClientId = clientId;
        }

        public void ChangeExpiryDate(DateTime expiryDate)
        {
            if (!m_updating)
                m_rego.ExpiryDate = expiryDate;
        }

        public void ChangeRegistrationCode(string code)
        {
            if (!m_updating)
                m_rego.RegistrationCode = code;
        }

        /// <summary>
        /// Derives a code from the current details with Registrator.RetrieveRegistrationCode and
        /// compares it with the stored code as an exact, case-sensitive string match. Changing a
        /// field the derivation uses without entering a matching code therefore makes this false.
        /// </summary>
        public bool ValidateRegistration()
        {
            return Registrator.RetrieveRegistrationCode(m_rego) == m_rego.RegistrationCode;
        }

        /// <summary>
        /// Calls the verify endpoint on the configured registration host, falling back to a
        /// built-in default host when the setting is absent. Returns the whole response body with
        /// surrounding whitespace trimmed. GetResponse throws WebException for failed requests and
        /// error status codes, and that exception reaches the caller of AutomaticDownload.
        /// </summary>
        private string GetResponseString(int clientId, string key)
        {
            string host = m_configuration.GetString(SiteSettingConfigSwitches.RegistrationUrl, "http://registration.example");
            HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create(string.Format("{0}/index.php/registrations/verify?ClientId={1}&Key={2}", host, clientId, key));
            HttpWebResponse response = (HttpWebResponse)request.GetResponse();
            var stream = new StreamReader(response.GetResponseStream());
            try
            {
                return stream.ReadToEnd().Trim();
            }
            finally
            {
                // The reader is closed before the response, and both run even if ReadToEnd throws.
                stream.Close();
                response.Close();
            }
        }

        /// <summary>
        /// A reply with exactly two ';'-separated parts is treated as a status pair: for example
        /// "ERR;notfound" upper-cases the code to NOTFOUND and shows the Not Found warning. A
        /// two-part reply whose first part is not exactly "ERR", or whose code is not one of the
        /// five listed, changes nothing and shows nothing. Any other part count, one or three and
        /// more, is parsed as registration details.
        /// </summary>
        public void AutomaticDownload(int clientId, string key)
        {
            var response = GetResponseString(clientId, key);
            var rlist = response.Split(';');
            if (rlist.Length == 2)
            {
                if (rlist[0] == "ERR")
                {
                    var err = rlist[1].ToUpperInvariant();
                    if (err == "NOTFOUND")
                    {
                        m_view.DisplayWarning("Client Identifier not found", "Not Found");
                    }
                    else if (err == "INVALIDKEY")
                    {
                        m_view.DisplayWarning("Invalid Key for Client", "Invalid Key");
                    }
                    else if (err == "INVALIDINPUT")
                    {
                        m_view.DisplayWarning("Invalid data input, check key and client id", "Invalid Input");
                    }
                    else if (err == "PENDING")
                    {
                        m_view.DisplayWarning("Registration is Pending Authentication", "Registration Pending");
                    }
                    else if (err == "TERMINATED")
                    {
                        m_view.DisplayWarning("Registration has been temporarily terminated", "Registration Terminated");
                    }
                }
            }
            else
            {
                // The downloaded details replace m_rego entirely. The requested client id is then
                // forced onto them, a fresh code is generated locally, and SetView refreshes the
                // view. Nothing reaches configuration until the dialog is accepted.
                m_rego = RegistrationDetails.Parse(response);
                m_rego.ClientId = clientId;
                m_rego.RegistrationCode = Registrator.GenerateRegistrationCode(m_rego);
                SetView();
            }
        }

        /// <summary>
        /// Copies m_rego into the view with m_updating set. The flag is cleared in finally so a
        /// throwing view setter cannot leave the Change* methods disabled.
        /// </summary>
        private void SetView()
        {
            m_updating = true;
            try
            {
                m_view.ClientId = m_rego.ClientId;
                m_view.EmployeeCount = m_rego.MaximumEmployeeCount;
                m_view.GroupName = m_rego.GroupName;
                m_view.KioskCount = m_rego.MaximumKioskCount;
                m_view.PayrollInterface = m_rego.PayrollInterface;
                m_view.ValidationCycle = m_rego.ValidationCycle;
                m_view.SiteCount = m_rego.MaximumSiteCount;
                m_view.SolvevioIntegration = m_rego.IsIntegratedWithSolvevio;
                m_view.WorkstationCount = m_rego.MaximumWorkstationCount;
                m_view.RegistrationCode = m_rego.RegistrationCode;
                m_view.IsAuctionsEnabled = m_rego.IsAuctionsEnabled;

                // A MinValue expiry marks a registration that has never been set up, so the view
                // is given today's date and a red new-registration notice.
                if (m_rego.ExpiryDate == DateTime.MinValue)
                {
                    m_view.ExpiryDate = DateTime.Today;
                    m_view.ExpiryMessage = "** NEW REGISTRATION **";
                    m_view.ExpiryMessageColor = Color.Red;
                }
                else
                {
                    m_view.ExpiryDate = m_rego.ExpiryDate;

                    // Whole days between today and the expiry converted to local time.
                    // TimeSpan.Days truncates toward zero, so 10.9 days gives 10, and -0.5 days
                    // gives 0, which is shown as expiring today.
                    int days = (m_rego.ExpiryDate.ToLocalTime() - DateTime.Today).Days;
                    if (days < 0)
                    {
                        m_view.ExpiryMessage = "** EXPIRED **";
                        m_view.ExpiryMessageColor = Color.Red;
                    }
                    else if (days == 0)
                    {
                        m_view.ExpiryMessage = "** EXPIRES TODAY **";
                        m_view.ExpiryMessageColor = Color.OrangeRed;
                    }
                    else if (days < 32)
                    {
                        m_view.ExpiryMessage = string.Format("Expires in {0} days", days);
                        m_view.ExpiryMessageColor = Color.Black;
                    }
                    else
                    {
                        m_view.ExpiryMessage = string.Format("Expires: {0}", m_rego.ExpiryDate.ToLocalTime().ToString("dddd, dd MMMM, yyyy"));
                        m_view.ExpiryMessageColor = Color.Black;
                    }
                }

                // The fields are editable only when the security manager grants access 101.
                m_view.IsReadOnly = !m_securityManager.HasAccessTo(101);
            }
            finally
            {
                m_updating = false;
            }
        }

        /// <summary>
        /// Client id is always read, defaulting to 0. Every other field is read only when a
        /// registration code is stored, so with no code the rest of m_rego keeps the values of a
        /// newly created RegistrationDetails.
        /// </summary>
        private void LoadRegistration()
        {
            string code = m_configuration.GetString(SiteSettingConfigSwitches.RegistrationCode, string.Empty);

            m_rego.ClientId = m_configuration.GetInt(SiteSettingConfigSwitches.RegistrationClientId, 0);

            if (!string.IsNullOrEmpty(code))
            {
                m_rego.RegistrationCode = code;
                m_rego.GroupName = m_configuration.GetString(SiteSettingConfigSwitches.RegistrationGroupName, string.Empty);
                // The integration flag is stored as a number, so any nonzero value reads as true;
                // SaveRegistrationDetails writes it as "1" or "0".
                m_rego.IsIntegratedWithSolvevio = m_configuration.GetInt(SiteSettingConfigSwitches.RegistrationSolvevioIntegration, 0) != 0;

                string value = m_configuration.GetString(SiteSettingConfigSwitches.RegistrationExpiryDate, string.Empty);

                DateTime result = DateTime.Today;
                // The stored expiry is parsed with invariant culture and adjusted to UTC. An empty
                // or unparseable value falls back to today's local midnight converted to UTC,
                // which SetView then reports as expiring today.
                if (DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal, out result))
                {
                    m_rego.ExpiryDate = result;
                }
                else
                {
                    m_rego.ExpiryDate = DateTime.Today.Date.ToUniversalTime();
                }

                m_rego.MaximumEmployeeCount = m_configuration.GetInt(SiteSettingConfigSwitches.RegistrationMaxEmployeeCount, 0);
                m_rego.MaximumKioskCount = m_configuration.GetInt(SiteSettingConfigSwitches.RegistrationMaxKioskCount, 0);
                m_rego.MaximumSiteCount = m_configuration.GetInt(SiteSettingConfigSwitches.RegistrationMaxSiteCount, 0);
                m_rego.MaximumWorkstationCount = m_configuration.GetInt(SiteSettingConfigSwitches.RegistrationMaxWorkstationCount, 0);
                // These enum casts accept any stored integer without a range check, and 0 is used
                // when the setting is missing.
                m_rego.PayrollInterface = (PayrollInterfaceType)m_configuration.GetInt(SiteSettingConfigSwitches.RegistrationPayrollInterface, 0);
                m_rego.ValidationCycle = (ValidationCycle)m_configuration.GetInt(SiteSettingConfigSwitches.RegistrationValidationCycle, 0);
                m_rego.IsAuctionsEnabled = m_configuration.GetBoolean(SiteSettingConfigSwitches.RegistrationAuctionsEnabled, false);
            }
        }

        /// <summary>
        /// Writes every field of m_rego back under the same settings LoadRegistration reads, so the
        /// next Display reloads what was accepted.
        /// </summary>
        private void SaveRegistrationDetails()
        {
            m_configuration.SetProperty(SiteSettingConfigSwitches.RegistrationClientId, m_rego.ClientId);
            m_configuration.SetProperty(SiteSettingConfigSwitches.RegistrationCode, m_rego.RegistrationCode);
            // The expiry is written with Registrator.DateFormat and read back by an
            // invariant-culture TryParse. If that parse cannot read the format, the next load
            // falls back to today.
            m_configuration.SetProperty(SiteSettingConfigSwitches.RegistrationExpiryDate, m_rego.ExpiryDate.ToString(Registrator.DateFormat));
            m_configuration.SetProperty(SiteSettingConfigSwitches.RegistrationGroupName, m_rego.GroupName);
            m_configuration.SetProperty(SiteSettingConfigSwitches.RegistrationMaxEmployeeCount, m_rego.MaximumEmployeeCount);
            m_configuration.SetProperty(SiteSettingConfigSwitches.RegistrationMaxKioskCount, m_rego.MaximumKioskCount);
            m_configuration.SetProperty(SiteSettingConfigSwitches.RegistrationMaxSiteCount, m_rego.MaximumSiteCount);
            m_configuration.SetProperty(SiteSettingConfigSwitches.RegistrationMaxWorkstationCount, m_rego.MaximumWorkstationCount);
            m_configuration.SetProperty(SiteSettingConfigSwitches.RegistrationSolvevioIntegration, m_rego.IsIntegratedWithSolvevio ? "1" : "0");
            m_configuration.SetProperty(SiteSettingConfigSwitches.RegistrationPayrollInterface, (int)m_rego.PayrollInterface);
            m_configuration.SetProperty(SiteSettingConfigSwitches.RegistrationValidationCycle, (int)m_rego.ValidationCycle);
            m_configuration.SetProperty(SiteSettingConfigSwitches.RegistrationAuctionsEnabled, m_rego.IsAuctionsEnabled);

            // Also mirrors the integration flag and payroll interface into two other settings
            // outside the registration group. The final save casts the configuration to
            // WorkforceDatabaseConfiguration and calls its Save, so the configuration given to the
            // constructor has to be of that type.
            m_configuration.SetProperty(SiteSettingConfigSwitches.GarlaZaIntegration, m_rego.IsIntegratedWithSolvevio ? "1" : "0");
            m_configuration.SetProperty(SiteSettingConfigSwitches.InterfaceApplicationId, (int)m_rego.PayrollInterface);

            (m_configuration as WorkforceDatabaseConfiguration).Save();
        }

    }
}
