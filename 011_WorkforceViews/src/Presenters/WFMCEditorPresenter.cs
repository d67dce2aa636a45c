/*
 * Edits the WFMC events settings held in workforce configuration through an IWFMCEditorView. The
 * constructor builds a WorkforceWFMCConfiguration from the connection string. Display attaches
 * this presenter, loads the stored values and shows the view, then detaches in a finally block.
 * Each Set method ignores an unchanged value; otherwise it updates its field, writes the setting,
 * saves the whole configuration at once and copies the value to the view. LoadConfig goes through
 * those same setters, so loading also fills the view and can trigger saves.
 */
using System;
using log4net;
using RENDALOR.Configuration;
using Workforce.LorlaTor.Core;
using Workforce.Alvoto.Util;
using Workforce.Views.Interfaces;

namespace Workforce.Views.Presenters
{
    public class WFMCEditorPresenter : IDisposable
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(WFMCEditorPresenter));

        /// <summary>
        /// Declared as IConfiguration but always built as a WorkforceWFMCConfiguration in the
        /// constructor; Load and Save are reached by casting back to that type.
        /// </summary>
        private IConfiguration _configuration;

        private IWFMCEditorView _view;

        /// <summary>
        /// Cached copies of the last loaded or set values, which the Set methods compare against to
        /// skip work. They start at false, 0 and null.
        /// </summary>
        private bool _wfmcEventsEnabled;
        private int _eventsEnvironment;
        private string _eventsClientId;
        private string _eventsClientSecret;
        private string _eventsSubscriptionId;

        /// <summary>
        /// The public property setters change only the cached field, with no configuration write,
        /// no Save and no view update; the Set methods do all three.
        /// </summary>
        public bool WFMCEventsEnabled
        {
            get => _wfmcEventsEnabled;
            set => _wfmcEventsEnabled = value;
        }

        public int EventsEnvironment
        {
            get => _eventsEnvironment;
            set => _eventsEnvironment = value;
        }

        public string EventsClientId
        {
            get => _eventsClientId;
            set => _eventsClientId = value;
        }

        public string EventsClientSecret
        {
            get => _eventsClientSecret;
            set => _eventsClientSecret = value;
        }

        public string EventsSubscriptionId
        {
            get => _eventsSubscriptionId;
            set => _eventsSubscriptionId = value;
        }

        public WFMCEditorPresenter(IWFMCEditorView view)
        {
            if (view == null) throw new ArgumentNullException("view");

            _view = view;

            string cs = WorkforceConnectionStringRepository.GetConnectionString();
            _configuration = new WorkforceWFMCConfiguration(cs) ??
                             throw new NullReferenceException("configuration");
        }

        public void Display()
        {
            // The presenter is attached before loading and showing, and the finally block detaches
            // it even when Load or the view's Display throws.
            _view.AttachPresenter(this);

            try
            {
                LoadConfig();

                // The bool result is not used and nothing is saved after Display returns; each
                // change is already saved when its Set method runs.
                _view.Display();
            }
            finally
            {
                _view.RemovePresenter();
            }
        }

        private void LoadConfig()
        {
            ((WorkforceWFMCConfiguration)_configuration).Load();

            // WFMCEventsEnabled
            bool wfmcEventsEnabled = _configuration.GetBoolean(WFMCConfigSwitches.WFMCEventsEnabled, false);
            // A stored value only reaches the view if it differs from the cached field. On the
            // first Display the field is false: a stored true runs SetProperty, Save and the view
            // update, while a stored false returns early and leaves the view untouched.
            SetWFMCEventsEnabled(wfmcEventsEnabled);

            // EventsEnvironment
            int eventsEnvironment = _configuration.GetInt(WFMCConfigSwitches.WFMCEventsEnvironment, 0);
            // Negative values are skipped, keeping the cached environment (0 on first load); a
            // stored 0 also returns early, because it equals the initial field.
            if (eventsEnvironment >= 0)
            {
                SetEventsEnvironment(eventsEnvironment);
            }

            // EventsClientId
            string eventsClientId = _configuration.GetString(WFMCConfigSwitches.WFMCEventsAuth0ClientId, string.Empty);
            // An empty result, including the string.Empty default, counts as not set: the previous
            // cached value and view text are kept, not cleared.
            if (eventsClientId != string.Empty)
            {
                SetEventsClientId(eventsClientId);
            }

            // EventsClientSecret
            string eventsClientSecret =
                _configuration.GetStringSecure(WFMCConfigSwitches.WFMCEventsAuth0ClientSecret, string.Empty);
            // Read with GetStringSecure to match SetPropertySecure in SetEventsClientSecret; empty
            // values are skipped as for the client id.
            if (eventsClientSecret != string.Empty)
            {
                SetEventsClientSecret(eventsClientSecret);
            }

            // EventsSubscriptionId
            string eventsSubscriptionId = _configuration.GetString(WFMCConfigSwitches.WFMCEventsSubsriptionId, string.Empty);
            if (eventsSubscriptionId != string.Empty)
            {
                SetEventsSubscriptionId(eventsSubscriptionId);
            }
        }

        public void SetWFMCEventsEnabled(bool isEnabled)
        {
            // Steps run in order: field, then the configuration property, then Save, then the
            // view.
            if (_wfmcEventsEnabled == isEnabled) return;
            _wfmcEventsEnabled = isEnabled;
            _configuration.SetProperty(WFMCConfigSwitches.WFMCEventsEnabled, isEnabled);
            ((WorkforceWFMCConfiguration)_configuration).Save();
            _view.WFMCEventsEnabled = isEnabled;
        }

        public void SetEventsEnvironment(int environment)
        {
            if (_eventsEnvironment == environment) return;
            _eventsEnvironment = environment;
            _configuration.SetProperty(WFMCConfigSwitches.WFMCEventsEnvironment, environment);
            ((WorkforceWFMCConfiguration) _configuration).Save();
            _view.EventsEnvironment = environment;
        }

        public void SetEventsClientId(string eventsClientId)
        {
            // String == compares by value, so null and empty differ: an initial null field against
            // a new empty string still saves.
            if (_eventsClientId == eventsClientId) return;
            _eventsClientId = eventsClientId;
            _configuration.SetProperty(WFMCConfigSwitches.WFMCEventsAuth0ClientId, eventsClientId);
            ((WorkforceWFMCConfiguration) _configuration).Save();
            _view.EventsClientId = eventsClientId;
        }

        public void SetEventsClientSecret(string eventsClientSecret)
        {
            if (_eventsClientSecret == eventsClientSecret) return;
            _eventsClientSecret = eventsClientSecret;
            // The only setting written with SetPropertySecure; LoadConfig reads it back with
            // GetStringSecure.
            _configuration.SetPropertySecure(WFMCConfigSwitches.WFMCEventsAuth0ClientSecret, eventsClientSecret);
            ((WorkforceWFMCConfiguration) _configuration).Save();
            _view.EventsClientSecret = eventsClientSecret;
        }

        public void SetEventsSubscriptionId(string eventsSubscriptionId)
        {
            if (_eventsSubscriptionId == eventsSubscriptionId) return;
            _eventsSubscriptionId = eventsSubscriptionId;
            _configuration.SetProperty(WFMCConfigSwitches.WFMCEventsSubsriptionId, eventsSubscriptionId);
            ((WorkforceWFMCConfiguration) _configuration).Save();
            _view.EventsSubscriptionId = eventsSubscriptionId;
        }

        public void Dispose()
        {
            // Disposing the presenter disposes the view it was given, so the caller must not use
            // that view afterwards.
            _view.Dispose();
        }
    }
}
