/*
 * Stores an id with the username and password used to sign in to an outside service, as plain
 * properties with no checks on the values.
 */
using System;

namespace Workforce.LorlaTor.Core
{
    public class ServiceAuthentication
    {
        private Guid _id;
        public Guid Id
        {
            get { return _id; }
            set { _id = value; }
        }

        private string _username;
        public string Username
        {
            get { return _username; }
            set { _username = value; }
        }

        private string _password;
        public string Password
        {
            get { return _password; }
            set { _password = value; }
        }
    }
}
