/*
 * Backs a settings editor for Kibana sync. It loads the enabled flag, endpoint, credentials,
 * timeout, retry, batch, HTTPS and upload-interval settings from a configuration built from the
 * workforce connection string, and pushes them into the view. Every Set method follows one
 * pattern: when the value differs from the cached field, it updates the field, writes the
 * configuration key, saves the whole configuration and then updates the matching view property.
 * LoadConfig reuses these setters, so values read while the dialog opens pass through the same
 * change check. The public properties, by contrast, only change the cached field.
 */
using Workforce.LorlaTor.Services.Exports;
using Workforce.Views.Interfaces;
using log4net;
using System;
using System.Text;
using RENDALOR.Configuration;
using Workforce.LorlaTor.Services.Exports.Kibana;
using Workforce.LorlaTor.Core;

namespace Workforce.Views.Presenters
{
    public class KibanaSyncEditorPresenter: IDisposable
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(KibanaSyncEditorPresenter));

        private readonly IConfiguration _configuration;
        private readonly IKibanaSyncEditorView _view;

        /// <summary>
        /// Cached values used by the setters' change checks; they start at false, null or zero
        /// until LoadConfig runs.
        /// </summary>
        private bool _kibanaSyncEnabled;
        private string _url;
        private string _username;
        private string _password;
        private int _requestTimeout;
        private int _maxRetries;
        private int _maxOperations;
        private bool _useHttps;
        private int _uploadInterval;

        /// <summary>
        /// These accessors change only the field, with no configuration write, save or view update.
        /// </summary>
        public bool KibanaSyncEnabled 
        { 
            get => _kibanaSyncEnabled; 
            set => _kibanaSyncEnabled = value;
        }
        public string Url 
        { 
            get => _url; 
            set => _url = value;
        }
        public string Username 
        { 
            get => _username; 
            set => _username = value;
        }
        public string Password 
        { 
            get => _password;
            set => _password = value; 
        }

        public int RequestTimeout 
        { 
            get => _requestTimeout; 
            set => _requestTimeout = value; 
        }
        public int MaxRetries 
        { 
            get => _maxRetries; 
            set => _maxRetries = value; 
        }

        public int MaxOperations 
        { 
            get => _maxOperations;
            set => _maxOperations = value;
        }

        public bool UseHttps 
        { 
            get => _useHttps; 
            set => _useHttps = value; 
        }

        public int UploadInterval 
        { 
            get => _uploadInterval; 
            set => _uploadInterval = value; 
        }

        public KibanaSyncEditorPresenter(IKibanaSyncEditorView view)
        {
            _view = view ?? throw new ArgumentNullException("view");
            string connectionString = WorkforceConnectionStringRepository.GetConnectionString();
            // The configuration is created once here; LoadConfig and the setters cast it back to
            // WorkforceKibanaConfiguration to call Load and Save.
            _configuration = new WorkforceKibanaConfiguration(connectionString) ?? throw new NullReferenceException("configuration");
        }

        public void Display()
        {
            // The presenter stays attached while the view is shown and is detached in the finally
            // block even if loading or display throws.
            _view.AttachPresenter(this);
            try
            {
                // Settings are loaded before the view is shown, so the view starts with the stored
                // values.
                LoadConfig();
                _view.Display();
            }
            finally
            {
                _view.RemovePresenter();
            }
        }

        private void LoadConfig()
        {
            ((WorkforceKibanaConfiguration)_configuration).Load();

            bool isEnabled = _configuration.GetBoolean(KibanaSyncConfigSwitches.KibanaSyncEnabled, false);
            // The field starts false, so a stored or default false causes no save and no view
            // update.
            SetKibanaSyncEnabled(isEnabled);

            // The fields start null, so any non-empty value read here, including the fallback,
            // counts as a change and is saved back and shown.
            string apiUrl = _configuration.GetString(KibanaSyncConfigSwitches.KibanaSyncUrl, "transactions.example/api/hourlywage");
            if (apiUrl != String.Empty)
            {
                SetUrl(apiUrl);
            }

            string username = _configuration.GetString(KibanaSyncConfigSwitches.KibanaSyncUsername, "<username>");
            if (username != String.Empty)
            {
                SetUsername(username);
            }

            // The password is read through the secure accessor, and its placeholder fallback is
            // treated like any other non-empty value.
            string password = _configuration.GetStringSecure(KibanaSyncConfigSwitches.KibanaSyncPassword, "<password>");
            if (password != String.Empty)
            {
                SetPassword(password);
            }

            int requestTimeout = _configuration.GetInt(KibanaSyncConfigSwitches.KibanaSyncRequestTimeout, KibanaSyncConstants.DEFAULT_HTTPCLIENT_REQUEST_TIMEOUT);
            // A timeout of zero is accepted, while a negative value is ignored, which leaves the
            // field and view unchanged.
            if (requestTimeout >= 0)
            {
                SetRequestTimeout(requestTimeout);
            }
            int retries = _configuration.GetInt(KibanaSyncConfigSwitches.KibanaSyncUploadMaxRetries, KibanaSyncConstants.DEFAULT_RETRIES);
            // Retries, operations and the upload interval must each be positive; zero or negative
            // values are ignored.
            if (retries > 0)
            {
                SetMaxRetries(retries);
            }

            int maxOperations = _configuration.GetInt(KibanaSyncConfigSwitches.KibanaSyncUploadMaxOperations, KibanaSyncConstants.DEFAULT_OPERATIONS);
            if (maxOperations > 0)
            {
                SetMaxOperations(maxOperations);
            }

            // HTTPS falls back to true, and because the field starts false, a first load with true
            // saves it and updates the view.
            bool useHttps = _configuration.GetBoolean(KibanaSyncConfigSwitches.KibanaSyncUseHttps, true);
            SetUseHttps(useHttps);

            int uploadInterval = _configuration.GetInt(KibanaSyncConfigSwitches.KibanaSyncUploadInterval, KibanaSyncConstants.DEFAULT_UPLOAD_INTERVAL);
            if (uploadInterval > 0)
            {
                SetUploadInterval(uploadInterval);
            }
        }

        public void SetKibanaSyncEnabled(bool isEnabled)
        {
            // Writing only on change prevents a save of the whole configuration when the same
            // value is set again.
            if (_kibanaSyncEnabled != isEnabled)
            {
                _kibanaSyncEnabled = isEnabled;
                _configuration.SetProperty(KibanaSyncConfigSwitches.KibanaSyncEnabled, isEnabled);
                ((WorkforceKibanaConfiguration)_configuration).Save();
                _view.KibanaSyncEnabled = isEnabled;
            }
        }

        public void SetUrl(string url)
        {
            if (_url != url)
            {
                _url = url;
                _configuration.SetProperty(KibanaSyncConfigSwitches.KibanaSyncUrl, url);
                ((WorkforceKibanaConfiguration)_configuration).Save();
                _view.Uri = url;
            }
        }

        public void SetUsername(string username)
        {
            if (_username != username)
            {
                _username = username;
                _configuration.SetProperty(KibanaSyncConfigSwitches.KibanaSyncUsername, username);
                ((WorkforceKibanaConfiguration)_configuration).Save();
                _view.Username = username;
            }
        }

        public void SetPassword(string password)
        {
            if (_password != password)
            {
                _password = password;
                // The password is stored through SetPropertySecure instead of SetProperty, while
                // the view receives the plain value.
                _configuration.SetPropertySecure(KibanaSyncConfigSwitches.KibanaSyncPassword, password);
                ((WorkforceKibanaConfiguration)_configuration).Save();
                _view.Password = password;
            }
        }

        public void SetRequestTimeout(int requestTimeout)
        {
            if (_requestTimeout != requestTimeout)
            {
                _requestTimeout = requestTimeout;
                // Each setter saves the full configuration on every change, so setting several
                // values saves once per value.
                _configuration.SetProperty(KibanaSyncConfigSwitches.KibanaSyncRequestTimeout, requestTimeout);
                ((WorkforceKibanaConfiguration)_configuration).Save();
                _view.RequestTimeout = requestTimeout;
            }
        }

        public void SetMaxRetries(int maxRetries)
        {
            if (_maxRetries != maxRetries)
            {
                _maxRetries = maxRetries;
                _configuration.SetProperty(KibanaSyncConfigSwitches.KibanaSyncUploadMaxRetries, maxRetries);
                ((WorkforceKibanaConfiguration)_configuration).Save();
                _view.MaxRetries = maxRetries;
            }
        }

        public void SetMaxOperations(int maxOperations)
        {
            if (_maxOperations != maxOperations)
            {
                _maxOperations = maxOperations;
                _configuration.SetProperty(KibanaSyncConfigSwitches.KibanaSyncUploadMaxOperations, maxOperations);
                ((WorkforceKibanaConfiguration)_configuration).Save();
                _view.MaxOperations = maxOperations;
            }
        }

        public void SetUseHttps(bool useHttps)
        {
            if (_useHttps != useHttps)
            {
                _useHttps = useHttps;
                _configuration.SetProperty(KibanaSyncConfigSwitches.KibanaSyncUseHttps, useHttps);
                ((WorkforceKibanaConfiguration)_configuration).Save();
                _view.UseHttps = useHttps;
            }
        }

        public void SetUploadInterval(int uploadInterval)
        {
            if (_uploadInterval != uploadInterval)
            {
                _uploadInterval = uploadInterval;
                _configuration.SetProperty(KibanaSyncConfigSwitches.KibanaSyncUploadInterval, uploadInterval);
                ((WorkforceKibanaConfiguration)_configuration).Save();
                _view.UploadInterval = uploadInterval;
            }
        }

        public void Dispose()
        {
            // Disposing the presenter disposes the view it was given.
            _view.Dispose();
        }
    }
}
