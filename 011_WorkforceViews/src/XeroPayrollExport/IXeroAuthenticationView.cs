/*
 * Declares a disposable view that returns an OAuth IToken from a Xero public session and an
 * endpoint suffix, and holds a verification code.
 */
using System;

using DevDefined.OAuth.Framework;

using XeroApi.OAuth;

namespace Workforce.Views.XeroPayrollExport
{
    public interface IXeroAuthenticationView : IDisposable
    {
        IToken GenerateXeroAccessToken(XeroApiPublicSession session, String authorisationEndpointSuffix);

        string VerificationCode { get; set; }
    }
}
