using System;
using System.Collections.Generic;

namespace RENDALOR.Configuration
{
    public static class ConfigurationUtils
    {
        /// <summary>
        /// Clones an object through its <see cref="ICloneable"/> implementation; a store is copied entry by entry.
        /// </summary>
        public static object Clone(object obj)
        {
            if (obj == null)
            {
                return null;
            }

            var store = obj as ConfigStore;
            if (store != null)
            {
                return new ConfigStore(store);
            }

            var cloneable = obj as ICloneable;
            if (cloneable == null)
            {
                throw new CloneNotSupportedException("Cannot clone " + obj.GetType().FullName);
            }

            return cloneable.Clone();
        }
    }
}
