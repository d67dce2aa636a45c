/*
 * Stores configuration properties as named values under one registry subkey, given by a root key
 * and a location path. Each read opens the subkey read-only and closes it again, so nothing is
 * cached. A missing subkey reads as having no keys and null values. Adding a value creates the
 * subkey if it is absent, and deleting a value does not throw when the value is missing.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace RENDALOR.Configuration
{
    public class RegistryConfiguration : AbstractConfiguration
    {
        private RegistryKey m_rootKey;
        private string m_location;
        /// <summary>
        /// Reused buffer that each GetKeys call refills. GetKeys returns this same object, so an
        /// earlier result changes when GetKeys runs again.
        /// </summary>
        private Collection<string> m_keys;

        public RegistryConfiguration(RegistryKey rootKey, string location)
        {
            m_keys = new Collection<string>();
            this.m_rootKey = rootKey;
            this.m_location = location;
        }


        public override bool IsEmpty()
        {
            // Each call reads the full list of value names from the registry just to count them.
            return GetKeys().Count() == 0;

        }


        public override bool ContainsKey(string key)
        {
            // Uses the freshly read name list rather than checking the registry for the single
            // value.
            return GetKeys().Contains(key);
        }

        public override object GetProperty(string key)
        {
            object value = null;

            var subKey = m_rootKey.OpenSubKey(this.m_location, false);
            if (subKey != null)
            {
                try
                {
                    value = subKey.GetValue(key);
                }
                finally
                {
                    subKey.Close();
                }
            }

            return value;
        }

        public override IEnumerable<string> GetKeys()
        {
            this.m_keys.Clear();

            var subKey = this.m_rootKey.OpenSubKey(this.m_location, false);

            if (subKey != null)
            {
                try
                {
                    var valueNames = subKey.GetValueNames();
                    foreach (var key in valueNames)
                    {
                        this.m_keys.Add(key);
                    }
                }
                finally
                {
                    subKey.Close();
                }
            }

            return this.m_keys;
        }

        protected override void AddPropertyDirect(string key, object value)
        {
            var subKey = m_rootKey.CreateSubKey(this.m_location,
                RegistryKeyPermissionCheck.ReadWriteSubTree);

            try
            {
                // SetValue replaces any value with the same name, so, unlike BaseConfiguration, a
                // second add does not build a list.
                subKey.SetValue(key, value);
            }
            finally
            {
                subKey.Close();
            }
        }

        protected override void ClearPropertyDirect(string key)
        {
            var subKey = m_rootKey.OpenSubKey(this.m_location, true);

            if (subKey != null)
            {
                try
                {
                    // Passing false stops DeleteValue from throwing when the value does not exist.
                    subKey.DeleteValue(key, false);
                }
                finally
                {
                    subKey.Close();
                }
            }

        }
    }
}
