using System.Threading.Tasks;
using Workforce.LorlaTor.Services.PayrollInterfaces.WFMXero;
using Xero.NetStandard.OAuth2.Client;
using Xero.NetStandard.OAuth2.Token;

namespace Workforce.LorlaTor.Services.Interfaces
{
    [System.CLSCompliant(false)]
    public interface IXeroTokenClient
    {
        XeroAuthCode XeroAuthCode { set; }
        IXeroClient XeroClient { get; }
        Task<IXeroToken> XeroTokenAsync();
        Task<bool> HasAuthenticatedAsync();
    }
}
