/*
 * Stand-in for DevDefined.OAuth (not served by NuGet): the context a ConsumerRequest is built on.
 */
using System;
using System.Collections.Specialized;

namespace DevDefined.OAuth.Framework
{
    public class OAuthContext : IOAuthContext
    {
        public OAuthContext()
        {
            RequestMethod = "GET";
            FormEncodedParameters = new NameValueCollection();
        }

        public string RequestMethod { get; set; }

        public Uri RawUri { get; set; }

        public NameValueCollection FormEncodedParameters { get; private set; }
    }
}
