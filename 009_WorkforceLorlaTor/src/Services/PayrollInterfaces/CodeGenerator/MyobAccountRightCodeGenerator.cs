/*
 * Joins StringUtilities.Left of the upper-cased location code and 3 with the seed. The seed is
 * incremented on every call and zero-padded to at least five digits, so seed 41 becomes "00042".
 */
using System;
using Workforce.LorlaTor.Core;

namespace Workforce.LorlaTor.Services.PayrollInterfaces.CodeGenerator
{
    public class MyobAccountRightCodeGenerator : BaseCodeGenerator
    {
        public override string GenerateEmployeeCode(string locationCode, Employee employee, int level)
        {
            return StringUtilities.Left(locationCode.ToUpperInvariant(), 3) + (++Seed).ToString(System.Globalization.CultureInfo.InvariantCulture).PadLeft(5, '0');
        }
    }
}
