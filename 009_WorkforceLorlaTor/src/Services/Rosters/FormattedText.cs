/*
 * Holds a fixed pair of text content and its MIME type; both are set only by the constructor
 * because the setters are private.
 */
namespace Workforce.LorlaTor.Services.Rosters
{
    public class FormattedText
    {
        private string m_strText;
        private string m_strMimeType;

        public FormattedText(string text, string mimeType)
        {
            Text = text;
            MimeType = mimeType;
        }

        public string Text
        {
            get { return m_strText; }
            private set { m_strText = value; }
        }

        public string MimeType
        {
            get { return m_strMimeType; }
            private set { m_strMimeType = value; }
        }

    }
}
