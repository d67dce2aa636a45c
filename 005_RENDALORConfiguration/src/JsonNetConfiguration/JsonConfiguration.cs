using System.Collections;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace RENDALOR.Configuration.JsonNetConfiguration
{
    /// <summary>
    /// A file configuration kept as a JSON document (read and written with Json.NET). Nested
    /// objects give dotted keys ("section.key"), as the sections of an IniConfiguration do, and
    /// an array gives a key with several values.
    /// </summary>
    public class JsonConfiguration : AbstractFileConfiguration
    {
        public JsonConfiguration() { }

        public JsonConfiguration(string filename) : base(filename) { }

        public override void Load(Stream stream)
        {
            var reader = new StreamReader(stream, Encoding);
            string text = reader.ReadToEnd();
            if (text.Trim().Length == 0)
            {
                return;
            }
            try
            {
                AddObject(string.Empty, JObject.Parse(text));
            }
            catch (JsonException e)
            {
                throw new ConfigurationRuntimeException("Unable to load the configuration", e);
            }
        }

        private void AddObject(string prefix, JObject o)
        {
            foreach (var p in o.Properties())
            {
                string key = prefix + p.Name;
                if (p.Value is JObject)
                {
                    AddObject(key + ".", (JObject)p.Value);
                }
                else if (p.Value is JArray)
                {
                    foreach (var v in (JArray)p.Value)
                    {
                        AddProperty(key, v.ToString());
                    }
                }
                else
                {
                    AddProperty(key, p.Value.Type == JTokenType.Null ? string.Empty : p.Value.ToString());
                }
            }
        }

        public override void Save(Stream stream)
        {
            var o = new JObject();
            foreach (string key in GetKeys())
            {
                object value = GetProperty(key);
                o[key] = value is IList ? new JArray(((IList)value).Cast<object>().Select(v => v.ToString())) : (JToken)value.ToString();
            }
            var writer = new StreamWriter(stream, Encoding);
            writer.Write(o.ToString(Formatting.Indented));
            writer.Flush();
        }
    }
}
