/*
 * Helps build outgoing mail: a rough address check, and two methods that attach a body to a
 * MailMessage as a plain-text or HTML alternate view. Each body method appends one view to the
 * message's AlternateViews collection, so calling both gives a message with two alternatives, in
 * the order they were called.
 */
using System.Net.Mail;
using System.Text;

namespace RENDALOR.Common.Extensions
{
    public static class EmailExtensions
    {
        /// <summary>
        /// A crude method of calling something valid that does look like an Email address.
        /// </summary>
        /// <param name="source">Email MailAddress.</param>
        /// <returns>True when the supplied address looks like an Email address.</returns>
        public static bool IsValidEmailAddress(this MailAddress source)
        {
            // A null argument throws rather than returning false, so only a real MailAddress gets
            // a true or false answer.
            if (source == null)
            {
                throw new System.ArgumentNullException("source");
            }

            string email = source.Address;

            // Requires at least 4 characters and an '@' that is not the first character. Nothing
            // else about the address is checked.
            if (email.Length < 4 || email.IndexOf("@", System.StringComparison.OrdinalIgnoreCase) <= 0)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Adds plaintext body to a MailMessage.
        /// </summary>
        /// <param name="source">Mail message we whish to alter.</param>
        /// <param name="plaintext">Body in plain text.</param>
        public static void AddPlaintextBody(this MailMessage source, string plaintext, Encoding encoding)
        {
            if (source == null)
            {
                throw new System.ArgumentNullException("source");
            }

            // Create an alternate view for plain text and add it to the mail message:
            AlternateView alternateTextAlternateView = AlternateView.CreateAlternateViewFromString(plaintext, encoding, "text/plain");

            // Views are appended in call order. In a multipart/alternative message, MIME readers
            // prefer the last part, so the plain-text view usually goes first.
            source.AlternateViews.Add(alternateTextAlternateView);
        }

        /// <summary>
        /// Adds html body to a MailMessage.
        /// </summary>
        /// <param name="source">Mail message we whish to alter.</param>
        /// <param name="html">Body in html format.</param>
        public static void AddHtmlBody(this MailMessage source, string html, Encoding encoding)
        {
            if(source == null)
            {
                throw new System.ArgumentNullException("source");
            }

            // Create an alternate view for HTML and add it to the mail message:
            AlternateView alternateTextAlternateView = AlternateView.CreateAlternateViewFromString(html, encoding, "text/html");

            // Same pattern as AddPlaintextBody. Each call adds another view, so calling it twice
            // adds two HTML views.
            source.AlternateViews.Add(alternateTextAlternateView);
        }

    }
}
