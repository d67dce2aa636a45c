using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace Services.Tests
{
    /// <summary>
    /// Reads a message kept by the SMTP sink: its text as sent, followed by the decoded text of
    /// each base64 or quoted-printable body part.
    /// </summary>
    internal static class Mail
    {
        public static string Read(string file)
        {
            string raw = File.ReadAllText(file);
            var text = new StringBuilder(raw);
            foreach (Match part in Regex.Matches(raw, @"Content-Transfer-Encoding: *(base64|quoted-printable)\r?\n(?:[^\r\n]+\r?\n)*\r?\n((?:[^\r\n]+\r?\n?)+)", RegexOptions.IgnoreCase))
            {
                string body = part.Groups[2].Value;
                byte[] bytes = part.Groups[1].Value.Equals("base64", StringComparison.OrdinalIgnoreCase)
                    ? Convert.FromBase64String(Regex.Replace(body, @"\s", ""))
                    : QuotedPrintable(body);
                text.AppendLine().Append(Encoding.UTF8.GetString(bytes));
            }
            return text.ToString();
        }

        private static byte[] QuotedPrintable(string body)
        {
            var bytes = new MemoryStream();
            body = Regex.Replace(body, @"=\r?\n", "");
            for (int i = 0; i < body.Length; i++)
            {
                if (body[i] == '=' && i + 2 < body.Length)
                {
                    bytes.WriteByte(byte.Parse(body.Substring(i + 1, 2), NumberStyles.HexNumber));
                    i += 2;
                }
                else
                {
                    bytes.WriteByte((byte)body[i]);
                }
            }
            return bytes.ToArray();
        }
    }
}
