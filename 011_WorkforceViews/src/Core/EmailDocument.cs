/*
 * Pairs an e-mail address with a TransportDocument; both are fixed at construction because the
 * property setters are private.
 */
using System;
using RENDALOR.Common.Messaging;

namespace Workforce.Views.Core
{
    public class EmailDocument
    {
        /// <summary>
        /// Neither argument is checked, so a null is kept as given.
        /// </summary>
        public EmailDocument(String email, TransportDocument document)
        {
            Email = email;
            Document = document;
        }

        private string email;
        public string Email { get { return email; } private set { email = value; } }

        private TransportDocument document;
        public TransportDocument Document { get { return document; } private set { document = value; } }
    }
}
