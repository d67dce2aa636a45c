/*
 * Stand-in for the Xero.NetStandard.OAuth2 SDK (not served by NuGet here): the Australian states,
 * each named in the API by the text of its EnumMember attribute.
 */
using System.Runtime.Serialization;

namespace Xero.NetStandard.OAuth2.Model.PayrollAu
{
    public enum State
    {
        [EnumMember(Value = "ACT")]
        ACT = 1,
        [EnumMember(Value = "NSW")]
        NSW = 2,
        [EnumMember(Value = "NT")]
        NT = 3,
        [EnumMember(Value = "QLD")]
        QLD = 4,
        [EnumMember(Value = "SA")]
        SA = 5,
        [EnumMember(Value = "TAS")]
        TAS = 6,
        [EnumMember(Value = "VIC")]
        VIC = 7,
        [EnumMember(Value = "WA")]
        WA = 8
    }
}
