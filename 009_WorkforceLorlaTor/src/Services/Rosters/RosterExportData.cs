using System;
using System.Collections.Generic;
using System.Linq;

namespace Workforce.LorlaTor.Services.Rosters
{
    /// <summary>
    /// A formatted roster ready for a transport: one text per mime type (for example text/plain
    /// and text/html for an email with both bodies).
    /// </summary>
    public class RosterExportData
    {
        private List<FormattedText> m_formattedText = new List<FormattedText>();

        public void AddFormattedText(string text, string mimeType)
        {
            m_formattedText.Add(new FormattedText(text, mimeType));
        }

        public IEnumerable<FormattedText> FormattedText
        {
            get { return m_formattedText; }
        }

        /// <summary>
        /// The first text of the mime type, or null when there is none.
        /// </summary>
        public FormattedText RetrieveFormattedText(string mimeType)
        {
            return m_formattedText.FirstOrDefault(o => String.Equals(o.MimeType, mimeType, StringComparison.OrdinalIgnoreCase));
        }
    }
}
