/*
 * Names a group of configuration properties, marks whether it is support-only, and owns the
 * collection they live in. AddProperty appends a property and points its PropertyGroup back at
 * this group, keeping both sides linked. Adding straight to Properties leaves that back reference
 * unset.
 */
using System;
using System.Collections.ObjectModel;
using RENDALOR.Configuration;

namespace Workforce.Views.Core
{
    public class PropertyGroup
    {
        #region DataMembers
        private Collection<Property> m_properties = new Collection<Property>();
        #endregion

        #region constructor(s)
        /// <summary>
        /// The default group has an empty name and is not support-only.
        /// </summary>
        public PropertyGroup()
            : this(String.Empty, false)
        {
        }

        public PropertyGroup(String name)
            : this(name, false)
        {
        }

        public PropertyGroup(String name, bool isSupportOnly)
        {
            Name = name;
            IsSupportOnly = isSupportOnly;
        }
        #endregion

        #region public properties
        public String Name
        {
            get;
            set;
        }

        public Boolean IsSupportOnly
        {
            get;
            set;
        }

        public Collection<Property> Properties
        {
            get
            {
                return m_properties;
            }
        }
        #endregion

        #region public methods
        public Property AddProperty(Property property)
        {
            m_properties.Add(property);
            // The back reference is set after the add, and the same instance is returned so calls
            // can be chained.
            property.PropertyGroup = this;
            return property;
        }

        #endregion
    }
}
