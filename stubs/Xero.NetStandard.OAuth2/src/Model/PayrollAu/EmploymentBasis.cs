/*
 * Stand-in for the Xero.NetStandard.OAuth2 SDK (not served by NuGet here): the employment basis of
 * a tax declaration.
 */
using System.Runtime.Serialization;

namespace Xero.NetStandard.OAuth2.Model.PayrollAu
{
    public enum EmploymentBasis
    {
        [EnumMember(Value = "FULLTIME")]
        FULLTIME = 1,
        [EnumMember(Value = "PARTTIME")]
        PARTTIME = 2,
        [EnumMember(Value = "CASUAL")]
        CASUAL = 3,
        [EnumMember(Value = "LABOURHIRE")]
        LABOURHIRE = 4
    }
}
