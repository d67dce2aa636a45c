namespace Workforce.LorlaTor.Services.PayrollInterfaces.WFMXero
{
    /// <summary>
    /// The authorisation code that Xero's OAuth 2 login hands back to the callback (XeroConstants.CallbackUri),
    /// given to the token client to exchange for a token. Nothing reads its parts yet.
    /// </summary>
    public class XeroAuthCode
    {
    }
}
