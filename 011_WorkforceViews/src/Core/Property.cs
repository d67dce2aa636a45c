/*
 * Holds one configuration setting: its key, description, editor kind and current text value, plus
 * an optional lookup table, custom editor, database lookup and owning group. Setting Value
 * captures an OriginalValue, stores the new text and raises Validating; a handler that sets Cancel
 * makes the setter restore the previously stored text. When the editor kind is Custom and a custom
 * editor is attached, Value reads the editor's DisplayValue instead of the stored text.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Workforce.Views.Interfaces;

namespace Workforce.Views.Core
{
    /// <summary>
    /// Represents a configuration property...
    /// </summary>
    public class Property
    {
        #region DataMembers

        private String m_value = String.Empty;

        private Dictionary<String, String> lookupTable = new Dictionary<String, String>();

        #endregion


        #region events
        public event CancelEventHandler Validating;
        #endregion

        #region constructor(s)
        public Property()
        {
            // OriginalValue starts empty so that the first Value assignment captures an original.
            PasswordChar = '\0';
            OriginalValue = String.Empty;
        }

        public Property(String description, String configKey, PropertyEditorType editorType)
            : this()
        {
            ConfigKey = configKey;
            Description = description;
            PropertyEditor = editorType;
        }


        #endregion

        #region public properties
        public PropertyGroup PropertyGroup
        {
            get; set;
        } 
        public String OriginalValue
        {
            get;
            set;
        }

        public String Value
        {
            get
           {
                if (PropertyEditor == PropertyEditorType.Custom && CustomEditor != null)
                    return CustomEditor.DisplayValue;
                else
                    return m_value;
            }
            set
            {
                // The original is captured only while OriginalValue is empty, and an empty value
                // also counts as unset. Example: setting Value to '' then 'a' then 'b' leaves
                // OriginalValue at 'a'.
                if (OriginalValue == String.Empty)
                    OriginalValue = Value;

                string original = m_value;

                m_value = value;

                if (this.Validating != null)
                {
                    CancelEventArgs e = new CancelEventArgs();
                    // The new text is already in m_value while handlers run, so a handler reading
                    // Value sees the candidate, unless a custom editor supplies Value.
                    Validating(this, e);
                    // e.Cancel was set in the event handler to true|false
                    if (e.Cancel)
                    {
                        // validation failed. revert value
                        m_value = original;
                    }
                }

            }
        }

        public Char PasswordChar
        {
            set;
            get;
        }

        public Dictionary<String, String> LookupTable
        {
            get
            {
                return lookupTable;
            }
            set
            {
                lookupTable = value;
            }
        }

        public String Category
        {
            get;
            set;
        }

        public String ConfigKey
        {
            get;
            set;
        }

        public String Description
        {
            get;
            set;
        }

        public PropertyEditorType PropertyEditor
        {
            get;
            set;
        }

        // set if some custom configuration interface is used
        public ICustomConfigurationEditor CustomEditor
        {
            get;
            set;
        }

        // set if a custom database lookup is to be used
        public IDatabaseLookup CustomDatabaseLookup
        {
            get;
            set;
        }

        // if security applies to configuration key

        public Boolean IsSecured
        {
            get;
            set;
        }

        #endregion

        #region public methods

        /// <summary>
        /// Returns the type name from object.ToString, not the value.
        /// </summary>
        public override string ToString()
        {
            return base.ToString();
        }
        #endregion
    }
}
