/*
 * String helpers of the workforce code. Left, Right, Mid, Capitalise and StripChars are the ones of
 * RENDALOR.Common.Extensions.StringExtensions (StripChars is its RemoveChars), reached here under
 * the name the workforce code calls; the rest are its own: column select lists for SQL, a salted
 * MD5 hash for stored passwords, length checks, quoting and an enum's StringValue text.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using RENDALOR.Common.Extensions;

namespace Workforce.LorlaTor.Core
{
    public static class StringUtilities
    {
        public static string Left(string value, int length)
        {
            return StringExtensions.Left(value, length);
        }

        public static string Right(string value, int length)
        {
            return StringExtensions.Right(value, length);
        }

        public static string Capitalise(string value)
        {
            return StringExtensions.Capitalise(value);
        }

        /// <summary>
        /// Returns the text without any of the given characters.
        /// </summary>
        public static string StripChars(this string value, params char[] chars)
        {
            return StringExtensions.RemoveChars(value, chars);
        }

        /// <summary>
        /// True when the text (null counting as empty) is at least minimum and at most maximum
        /// characters long.
        /// </summary>
        public static bool IsWithinLength(string value, int minimum, int maximum)
        {
            int length = value == null ? 0 : value.Length;
            return length >= minimum && length <= maximum;
        }

        /// <summary>
        /// Puts the text in single quotes for SQL, doubling any quote inside it.
        /// </summary>
        public static string Quote(string value)
        {
            return "'" + (value ?? string.Empty).Replace("'", "''") + "'";
        }

        /// <summary>
        /// The text of the enum value's StringValue attribute, or its name when it has none.
        /// </summary>
        public static string GetStringValue(this Enum value)
        {
            FieldInfo field = value.GetType().GetField(value.ToString());
            if (field != null)
            {
                StringValueAttribute[] attributes = (StringValueAttribute[])field.GetCustomAttributes(typeof(StringValueAttribute), false);
                if (attributes.Length > 0)
                {
                    return attributes[0].StringValue;
                }
            }
            return value.ToString();
        }

        /// <summary>
        /// Hex text of the MD5 hash of the value followed by the salt, as passwords are stored.
        /// </summary>
        public static string MD5(this string value, string salt)
        {
            using (var md5 = System.Security.Cryptography.MD5.Create())
            {
                byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(value + salt));
                var result = new StringBuilder(hash.Length * 2);
                foreach (byte b in hash)
                {
                    result.Append(b.ToString("x2", CultureInfo.InvariantCulture));
                }
                return result.ToString();
            }
        }

        /// <summary>
        /// The columns for a SELECT list, separated by commas: "Id, Description".
        /// </summary>
        public static string ColumnSelectList(this IEnumerable<string> columns)
        {
            return ColumnSelectList(string.Empty, columns);
        }

        public static string ColumnSelectList(this IEnumerable<string> columns, string prefix)
        {
            return ColumnSelectList(prefix, columns);
        }

        /// <summary>
        /// The columns of the table aliased as prefix, each named prefix + column so that joined
        /// tables' columns stay apart: "DT".ColumnSelectList({"Id", "Description"}) gives
        /// "DT.Id AS DTId, DT.Description AS DTDescription". Read back with a
        /// DatabaseOrdinalMapping made with the same prefix. A column given as "Name = expression"
        /// is that expression named prefix + Name.
        /// </summary>
        public static string ColumnSelectList(this string prefix, IEnumerable<string> columns)
        {
            if (string.IsNullOrEmpty(prefix))
            {
                return string.Join(", ", columns.ToArray());
            }

            return string.Join(", ", columns.Select(o => PrefixedColumn(prefix, o)).ToArray());
        }

        private static string PrefixedColumn(string prefix, string column)
        {
            int assignment = column.IndexOf('=');
            if (assignment < 0)
            {
                return prefix + "." + column + " AS " + prefix + column;
            }

            return column.Substring(assignment + 1).Trim() + " AS " + prefix + column.Substring(0, assignment).Trim();
        }
    }
}
