using System;
using System.Collections.Generic;
using System.Linq;
using Workforce.LorlaTor.Services.Rosters;

namespace RENDALOR.Common.Messaging
{
    /// <summary>
    /// A document to send through a messaging transport, held as one text per mime type (for
    /// example text/plain and text/html bodies of one email).
    /// </summary>
    public class TransportDocument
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
