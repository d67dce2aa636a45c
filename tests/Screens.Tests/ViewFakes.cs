using System;
using System.Collections.Generic;
using Workforce.Tests;

namespace Screens.Tests
{
    /// <summary>
    /// Test views whose given properties keep what they are set to, as the form's controls do.
    /// </summary>
    public static class ViewFakes
    {
        public static Fake<T> Keeping<T>(this Fake<T> fake, params string[] properties)
        {
            var values = new Dictionary<string, object>();
            foreach (string property in properties)
            {
                string name = property;
                Type type = typeof(T).GetProperty(name).PropertyType;
                values[name] = type.IsValueType ? Activator.CreateInstance(type) : null;
                fake.On("set_" + name, a => { values[name] = a[0]; return null; });
                fake.On("get_" + name, a => values[name]);
            }

            return fake;
        }
    }
}
