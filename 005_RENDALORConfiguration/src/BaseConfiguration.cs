/*
 * Keeps configuration properties in memory in a ConfigStore keyed by string, and implements the
 * storage hooks that AbstractConfiguration calls. Adding to a key that already holds a value turns
 * that key into a list. Clone gives the copy a store produced by ConfigurationUtils.Clone instead
 * of sharing this object's field.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace RENDALOR.Configuration
{
    public class BaseConfiguration : AbstractConfiguration, ICloneable
    {
        private ConfigStore store = new ConfigStore();

        /// <summary>
        /// The codec is handed to SetSecurityCodec; the parameterless constructor supplies a
        /// BaseSecurityCodec.
        /// </summary>
        public BaseConfiguration(IPropertyCodec securityCodec)
        {
            SetSecurityCodec(securityCodec);
        }

        public BaseConfiguration() : this(new BaseSecurityCodec())
        {
        }

        public object Clone()
        {
            var o = (BaseConfiguration)base.Clone();
            o.store = (ConfigStore)ConfigurationUtils.Clone(store);

            return o;
        }


        protected override void AddPropertyDirect(string key, object value)
        {
            // Example: adding "a" and then "b" under one key leaves an ArrayList holding "a" and
            // "b". A third add of "c" appends to that same list in place.
            var o = GetProperty(key);

            if (o == null)
            {
                store[key] = value;
            }
            else if (o is IList)
            {
                ((IList)o).Add(value);
            }
            else
            {
                IList q = new ArrayList();
                q.Add(o);
                q.Add(value);
                store[key] = q;
            }
        }

        protected override void ClearPropertyDirect(string key)
        {
            if (ContainsKey(key))
            {
                store.Remove(key);
            }
        }

        public void Clear()
        {
            store.Clear();
        }

        public override bool IsEmpty()
        {
            // Empty means no stored values, which is the same as having no keys.
            return store.Values.Count == 0;
        }


        public override bool ContainsKey(string key)
        {
            return store.ContainsKey(key);
        }


        public override object GetProperty(string key)
        {
            if (ContainsKey(key))
            {
                return store[key];
            }

            return null;
        }

        public override IEnumerable<string> GetKeys()
        {
            return store.Keys;
        }
    }
}
