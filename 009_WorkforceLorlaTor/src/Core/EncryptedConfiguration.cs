using System.Collections.Generic;
using RENDALOR.Configuration;

namespace Workforce.LorlaTor.Core
{
    /// <summary>
    /// A configuration whose values are kept encrypted in another configuration (e.g. an INI file):
    /// values are encoded by an <see cref="EncryptedPropertyCodec"/> with the given key on the way in
    /// and decoded on the way out; keys stay plain.
    /// </summary>
    public class EncryptedConfiguration : AbstractConfiguration
    {
        private readonly IConfiguration inner;
        private readonly IPropertyCodec codec;

        public EncryptedConfiguration(IConfiguration inner, string key, string initialisationVector)
        {
            this.inner = inner;
            this.codec = new EncryptedPropertyCodec(key, initialisationVector);
            SetSecurityCodec(codec);
            IsDelimiterParsingDisabled = true;
        }

        protected override void AddPropertyDirect(string key, object value)
        {
            inner.AddProperty(key, codec.Encode(value));
        }

        protected override void ClearPropertyDirect(string key)
        {
            inner.ClearProperty(key);
        }

        public override bool IsEmpty()
        {
            return inner.IsEmpty();
        }

        public override bool ContainsKey(string key)
        {
            return inner.ContainsKey(key);
        }

        public override IEnumerable<string> GetKeys()
        {
            return inner.GetKeys();
        }

        public override object GetProperty(string key)
        {
            var value = inner.GetProperty(key);
            return value == null ? null : codec.Decode(value);
        }
    }
}
