/*
 * Stand-in for DevDefined.OAuth (not served by NuGet): what a consumer request is about to send -
 * the HTTP method, the address and the form parameters.
 */
using System;
using System.Collections.Specialized;

namespace DevDefined.OAuth.Framework
{
    public interface IOAuthContext
    {
        string RequestMethod { get; set; }

        Uri RawUri { get; set; }

        NameValueCollection FormEncodedParameters { get; }
    }
}
