using System;
using System.Collections.Generic;
using System.Linq;

namespace RENDALOR.Configuration
{
    /// <summary>
    /// A view of the keys of a parent configuration that start with a prefix; the prefix and its
    /// delimiter are left out of the keys that the view shows, and every change goes to the parent.
    /// </summary>
    public class SubsetConfiguration : AbstractConfiguration
    {
        private readonly IConfiguration parent;
        private readonly string prefix;
        private readonly string delimiter;

        public SubsetConfiguration(IConfiguration parent, string prefix, string delimiter)
        {
            this.parent = parent;
            this.prefix = prefix;
            this.delimiter = delimiter;
            SetSecurityCodec(new BaseSecurityCodec());
        }

        protected string GetParentKey(string key)
        {
            return string.IsNullOrEmpty(key) ? prefix : prefix + delimiter + key;
        }

        protected string GetChildKey(string key)
        {
            return key == prefix ? string.Empty : key.Substring(prefix.Length + delimiter.Length);
        }

        protected override void AddPropertyDirect(string key, object value)
        {
            parent.AddProperty(GetParentKey(key), value);
        }

        protected override void ClearPropertyDirect(string key)
        {
            parent.ClearProperty(GetParentKey(key));
        }

        public override bool IsEmpty()
        {
            return !GetKeys().Any();
        }

        public override bool ContainsKey(string key)
        {
            return parent.ContainsKey(GetParentKey(key));
        }

        public override IEnumerable<string> GetKeys()
        {
            return parent.GetKeys(prefix).Select(GetChildKey).ToList();
        }

        public override object GetProperty(string key)
        {
            return parent.GetProperty(GetParentKey(key));
        }
    }
}
