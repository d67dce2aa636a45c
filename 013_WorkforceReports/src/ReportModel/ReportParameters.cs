using System;
using System.Collections.Generic;

namespace ReportModel
{
    /// <summary>
    /// The named values that a report or a filter runs with. A value read as T is converted to T;
    /// a parameter that is not set reads as T's default.
    /// </summary>
    public class ReportParameters
    {
        private Dictionary<string, object> m_parameters = new Dictionary<string, object>();

        public void SetParameter(string name, object value)
        {
            m_parameters[name] = value;
        }

        public bool IsDefined(string name)
        {
            return m_parameters.ContainsKey(name);
        }

        public object GetObject(string name)
        {
            object value;
            return m_parameters.TryGetValue(name, out value) ? value : null;
        }

        public T GetValue<T>(string name)
        {
            object value = GetObject(name);
            if (value == null) return default(T);
            if (value is T) return (T)value;
            if (typeof(T) == typeof(Guid)) return (T)(object)new Guid(Convert.ToString(value));
            return (T)Convert.ChangeType(value, typeof(T));
        }

        public void Clear()
        {
            m_parameters.Clear();
        }
    }
}
