using System;
using System.Reflection;
using System.Runtime.Serialization;

namespace Workforce.LorlaTor.Core.Extensions
{
    /// <summary>
    /// Finds the value of an enum by the text of its EnumMember attribute (as the Xero API names them).
    /// </summary>
    public static class EnumHelper<T> where T : struct
    {
        /// <summary>
        /// The value whose EnumMember attribute has the given text; the enum's default when none has.
        /// </summary>
        public static T GetValueFromMemberAttribute(string value)
        {
            foreach (FieldInfo field in typeof(T).GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                var attribute = (EnumMemberAttribute)Attribute.GetCustomAttribute(field, typeof(EnumMemberAttribute));
                if (attribute != null && attribute.Value == value)
                    return (T)field.GetValue(null);
            }

            return default(T);
        }
    }
}
