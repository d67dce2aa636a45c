using System;
using System.Collections.Generic;

namespace RENDALOR.Configuration
{
    /// <summary>
    /// The key to value store behind <see cref="BaseConfiguration"/>.
    /// </summary>
    [Serializable]
    public class ConfigStore : Dictionary<string, object>
    {
        public ConfigStore()
        {
        }

        public ConfigStore(IDictionary<string, object> source) : base(source)
        {
        }
    }
}
