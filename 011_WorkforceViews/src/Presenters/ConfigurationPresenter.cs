/*
 * Connects a settings model, its view and the stored configuration. Display reloads the values of
 * each visible property group from configuration and hands the groups to the view.
 * SetPropertyValue turns an edit into its stored form and records the property as modified. Save
 * requires settings permission and a model that validates. It then writes the modified properties,
 * saves the configuration, adjusts the standard working weeks when their count changes, and purges
 * warnings whose switch is off. Model validation failures reach the view as error messages through
 * an event that the constructor subscribes to.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Workforce.Views.Core;
using Workforce.Views.Interfaces;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services.Interfaces;
using Workforce.LorlaTor.Services.Notes;
using Microsoft.Win32;
using System.Xml.Serialization;
using RENDALOR.Configuration;
using RENDALOR.Security;

namespace Workforce.Views.Presenters
{
    public class ConfigurationPresenter : IDisposable
    {
        public ConfigurationPresenter(
            IConfigurationModel model,
            IConfigurationView view,
            SecurityManager securityManager,
            IConfiguration configuration,
            ICalendarManager calendarManager,
            Workforce.LorlaTor.Services.Notes.NoteEngine noteEngine)
        {
            if (view == null)
                throw new ArgumentNullException("view");

            m_view = view;
            m_view.AttachPresenter(this);

            if (configuration == null)
                throw new ArgumentNullException("configuration");

            m_configuration = configuration;

            if (model == null)
                throw new ArgumentNullException("model");

            m_model = model;
            // The model's validation failures are routed to the view for as long as this presenter
            // exists.
            m_model.PropertyValidationFailed += new PropertyValidationFailed(m_model_PropertyValidationFailed);

            if (calendarManager == null)
                throw new ArgumentNullException("calendarManager");

            m_calendarManager = calendarManager;

            if (noteEngine == null)
                throw new ArgumentNullException("noteEngine");

            m_noteEngine = noteEngine;

            if (securityManager == null)
                throw new ArgumentNullException("securityManager");

            m_securityManager = securityManager;
        }

        void m_model_PropertyValidationFailed(object sender, string[] messages)
        {
            // Each message becomes a separate DisplayValidationError call, so an empty array shows
            // nothing.
            foreach (string message in messages)
            {
                m_view.DisplayValidationError(
                    message);
            }
        }

        public bool Validate()
        {
            return m_model.Validate();
        }

        public void Display()
        {
            m_view.Clear();
            // Redisplaying throws away pending edits, because the properties are reloaded from
            // configuration below.
            m_modifiedProperties.Clear();

            foreach (PropertyGroup group in m_model.Groups)
            {
                // Groups marked support-only are added only when the signed-in user's token id
                // equals the support user's id.
                if (!group.IsSupportOnly ||
                    (group.IsSupportOnly && m_securityManager.UserToken.Id == SecurityUser.SupportUser.Id))
                {
                    AddGroup(group);
                }
            }

            m_view.Group();

            // The groups are still shown without the SettingsConfiguration permission, but editing
            // stays off.
            m_view.AllowEdit = m_securityManager.HasAccessTo((int)Permissions.SettingsConfiguration);
            m_view.Display();
        }

        /// <summary>
        /// Validate a new value and set the display according to object type
        /// </summary>
        /// <param name="property">holds the original value and type (enumeration, bool, datetime etc)</param>
        /// <param name="newValue">what the user has just chosen/typed</param>
        /// <returns>newValue which could be a KeyValuePair</returns>
        public string SetPropertyValue(Property property, string newValue)
        {
            // Stays empty when the new text matches no lookup entry or fails to parse as a date.
            // In that case property.Value keeps its old value, yet the property is still recorded
            // as modified below.
            string formattedValue = string.Empty;

            if (property.PropertyEditor == PropertyEditorType.Lookup)
            {
                // Lookup tables map the stored key to the display text. The chosen display text is
                // therefore matched against the values and the key is stored. If several entries
                // share the same text, the last match wins.
                foreach (KeyValuePair<string, string> item in property.LookupTable)
                {
                    if (item.Value == newValue)
                    {
                        property.Value = item.Key;
                        formattedValue = item.Value;
                    }
                }
            }
            else if (property.PropertyEditor == PropertyEditorType.DatabaseLookup)
            {
                // The database lookup runs again on every edit, so the matching uses current data.
                property.LookupTable = property.CustomDatabaseLookup.Execute();
                foreach (KeyValuePair<string, string> item in property.LookupTable)
                {
                    if (item.Value == newValue)
                    {
                        property.Value = item.Key;
                        formattedValue = item.Value;
                    }
                }
            }
            else if (property.PropertyEditor == PropertyEditorType.DateTime)
            {
                DateTime dateTime = DateTime.MinValue;
                if (DateTime.TryParse(newValue, out dateTime))
                {
                    // The value is stored in a fixed yyyy-MM-dd HH:mm:ss form whatever the user's
                    // culture, while the view keeps the text as typed.
                    property.Value = dateTime.ToString("yyyy-MM-dd HH:mm:ss");
                    formattedValue = newValue;
                }
            }
            else if (property.PropertyEditor == PropertyEditorType.Date)
            {
                DateTime shortDate = DateTime.MinValue;
                if (DateTime.TryParse(newValue, out shortDate))
                {
                    // The time part is forced to midnight, so typed text that includes a time
                    // keeps only its date.
                    property.Value = shortDate.ToString("yyyy-MM-dd 00:00:00");
                    formattedValue = newValue;
                }
            }
            else if (property.PropertyEditor == PropertyEditorType.Integer)
            {
                int result = 0;
                if (Int32.TryParse(
                    newValue,
                    out result))
                {
                    property.Value = result.ToString();
                    formattedValue = newValue;
                }
                else
                {
                    // Text that does not parse, such as "abc", or that overflows Int32, such as
                    // "3000000000", is stored and shown as 0 instead of being rejected.
                    property.Value = "0";
                    formattedValue = "0";
                }
            }
            else
            {
                // All other editor types store the raw text unchanged.
                property.Value = newValue;
                formattedValue = property.Value;
            }

            // Each property is kept only once, so Save writes it a single time however many edits
            // were made.
            if (!m_modifiedProperties.Contains(property))
            {
                m_modifiedProperties.Add(property);
            }

            return formattedValue;
        }

        private void AddGroup(PropertyGroup group)
        {
            LoadConfigSwitches(group);

            m_view.AddPropertyGroup(group);
        }

        public void Group()
        {
            m_view.Group();
        }

        public void SortAlphabetically()
        {
            m_view.AlphaSort();
        }

        /// <summary>
        /// Every key in the Warning subset whose boolean is false has its notes purged for this
        /// site's group id. The full key passed is "Warning." plus the subset key.
        /// </summary>
        private void PurgeWarnings()
        {
            IConfiguration warningConfiguration = m_configuration.Subset("Warning");
            Guid groupId = m_configuration.GetValue<Guid>(SiteSettingConfigSwitches.GroupId);

            foreach (string key in warningConfiguration.GetKeys())
            {
                if (!warningConfiguration.GetBoolean(key))
                {
                    m_noteEngine.PurgeWarnings("Warning." + key, groupId);                 
                }
            }
            
        }

        public bool Save()
        {
            // Without the SettingsConfiguration permission nothing is written and the edits stay
            // pending, but true is still returned. False means only that validation failed.
            if (m_securityManager.HasAccessTo((int)Permissions.SettingsConfiguration))
            {
                if (Validate())
                {
                    foreach (Property property in m_modifiedProperties)
                    {
                        if (property.IsSecured)
                        {
                            // Secured properties are written through SetPropertySecure instead of
                            // plain SetProperty.
                            m_configuration.SetPropertySecure(property.ConfigKey, property.Value);
                        }
                        else
                        {
                            m_configuration.SetProperty(property.ConfigKey, property.Value);
                        }

                        if (property.ConfigKey == SiteSettingConfigSwitches.StandardWorkingWeekCount)
                        {
                            // Calendars are adjusted from OriginalValue to the new value, for
                            // example from 2 weeks to 4. Both values go through Convert.ToInt32,
                            // so text that is not numeric throws in the middle of this loop.
                            UpdateStandardWorkingWeeks(property.OriginalValue, property.Value);
                        }
                    }

                    (m_configuration as WorkforceDatabaseConfiguration).Save();
                    // Purging follows the writes, so the Warning switches it reads come from the
                    // configuration object that was just updated.
                    PurgeWarnings();

                    // Clearing the list makes RequiresSaves false until the next edit.
                    m_modifiedProperties.Clear();

                    return true;
                }
                else
                {
                    return false;
                }
            }
            return true;
        }

        private void UpdateStandardWorkingWeeks(string oldWeeks, string newWeeks)
        {
            m_calendarManager.ChangeStandardWorkingWeeks(
                Convert.ToInt32(oldWeeks),
                Convert.ToInt32(newWeeks));
        }

        public void Cancel()
        {
            // This only forgets the pending list. The Property objects keep their edited values
            // until Display reloads them.
            m_modifiedProperties.Clear();
        }

        public bool RequiresSaves
        {
            get
            {
                // True while any property edited since the last Display, Save or Cancel is still
                // unsaved.
                return m_modifiedProperties.Count != 0;
            }
        }

        /// <summary>
        /// Turns each stored string into the form its editor displays, the reverse of what
        /// SetPropertyValue does.
        /// </summary>
        private void LoadConfigSwitches(PropertyGroup group)
        {
            foreach (Property property in group.Properties)
            {
                switch (property.PropertyEditor)
                {
                    case PropertyEditorType.String:
                    case PropertyEditorType.DateTime:
                    case PropertyEditorType.FileLookup:
                        property.Value = m_configuration.GetString(
                            property.ConfigKey, 
                            string.Empty);
                        break;

                    case PropertyEditorType.Date:
                        DateTime shortDate;

                        // A missing or unparseable value leaves shortDate at DateTime.MinValue,
                        // and that date is what gets shown.
                        DateTime.TryParse(m_configuration.GetString(property.ConfigKey, string.Empty), out shortDate);

                        property.Value = shortDate.ToShortDateString();

                        break;

                    case PropertyEditorType.Lookup:
                    case PropertyEditorType.DatabaseLookup:
                        if (property.PropertyEditor == PropertyEditorType.DatabaseLookup)
                            property.LookupTable = property.CustomDatabaseLookup.Execute();
                        string keyValue = m_configuration.GetString(
                            property.ConfigKey,
                            string.Empty);
                        // A stored key that is not in the table leaves property.Value as it was.
                        if (property.LookupTable.ContainsKey(keyValue))
                        {
                            property.Value = property.LookupTable[keyValue];
                        }
                        break;

                    case PropertyEditorType.Boolean:
                        // Booleans are shown as the literal strings "True" and "False", which the
                        // default branch of SetPropertyValue stores back as typed.
                        if (m_configuration.GetBoolean(
                            property.ConfigKey))
                            property.Value = "True";
                        else
                            property.Value = "False";
                        break;

                    // Colour values are read as integers, with 0 as the default, the same as
                    // Integer values.
                    case PropertyEditorType.Colour:
                    case PropertyEditorType.Integer:
                        property.Value = Convert.ToString(m_configuration.GetInt(
                            property.ConfigKey, 0));
                        break;
                    case PropertyEditorType.Currency:
                        property.Value = Convert.ToString(m_configuration.GetDecimal(
                            property.ConfigKey,0));
                        break;

                }
            }
        }

        public void Dispose()
        {
            m_view.Dispose();
        }


        private IConfigurationView m_view;
        private IConfiguration m_configuration;
        private IConfigurationModel m_model;
        private ICalendarManager m_calendarManager;
        private Workforce.LorlaTor.Services.Notes.NoteEngine m_noteEngine;
        private SecurityManager m_securityManager;
        /// <summary>
        /// Properties edited since the last Display, Save or Cancel, in the order they were first
        /// edited.
        /// </summary>
        private List<Property> m_modifiedProperties = new List<Property>();
    }
}
