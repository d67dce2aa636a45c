/*
 * Builds Attache employee codes of at most eight characters from surname and first name, then
 * makes them unique per attempt by appending a level suffix. GenerateEmployeeCode strips
 * apostrophes and hyphens and assembles a base string. GenerateCode upper-cases it, truncates it
 * and adds the level as two digits or a single 0-9/A-Z character, depending on how long the
 * truncated base is.
 */
namespace Workforce.LorlaTor.Services.PayrollInterfaces.Attache
{
    using System.Globalization;
    using System.Text;
    using CodeGenerator;
    using Core;

    public class AttacheCodeGenerator : BaseCodeGenerator
    {
        #region Fields

        private const int MaximumEmployeeCodeLength = 8;
        private const int SurnamePrefixLength = 5;
        private const int FirstNameSuffixLength = 1;

        #endregion Fields

        #region Methods

        public override string GenerateEmployeeCode(string locationCode, Employee employee, int level)
        {
            var strip = new[] { '\'', '-' };
            var surname = StringUtilities.StripChars(employee.LastName, strip);
            var forename = StringUtilities.StripChars(employee.FirstName, strip);
            var surnameBit = StringUtilities.Left(surname, SurnamePrefixLength);
            // Room is always left for a two-character suffix. For example, "O'Brien" and "Mary"
            // give "OBrie" plus 8 - 2 - 5 = 1 forename letter, so the base is "OBrieM".
            var nameLength = MaximumEmployeeCodeLength - 2 * FirstNameSuffixLength - surnameBit.Length;
            var forenameBit = StringUtilities.Left(forename, nameLength);
            var basestr = string.Format("{0}{1}", surnameBit, forenameBit);
            return GenerateCode(basestr, MaximumEmployeeCodeLength, level);
        }

        public override string GenerateCode(string input, int maximumLength, int level)
        {
            var formatted = input.ToUpperInvariant().Trim();
            var sb = new StringBuilder();
            sb.Append(StringUtilities.Left(formatted, maximumLength));
            var currentLen = sb.Length;
            // A base exactly two short of the maximum gets a two-digit level: "OBRIEM" at level 3
            // becomes "OBRIEM03". Every surname of five or more letters with a non-empty forename
            // lands here.
            if (currentLen == maximumLength - 2)
            {
                sb.Append(level.ToString("00"));
            }
            else
            {
                var c = ' ';
                // Other lengths get a single character, so only levels 0 to 35 can be encoded; a
                // higher level yields an empty code.
                if (level > 35)
                    return string.Empty;

                // Levels 10 to 35 map to 'A' to 'Z' because 10 + 55 is 65, the code of 'A'; for
                // example, 12 gives 'C'. Levels below 10 use their digit.
                if (level > 9)
                    c = System.Convert.ToChar((ushort)level + 55);
                else
                    c = level.ToString(CultureInfo.InvariantCulture)[0];

                // Level 0 adds no suffix, so "LIJO" stays "LIJO", while level 3 gives "LIJO3".
                if (level > 0)
                {
                    if (sb.Length < maximumLength)
                    {
                        sb.Append(c);
                    }
                    else
                    {
                        // Replace last character with the level character.
                        sb.Remove(sb.Length - 1, 1);
                        sb.Append(c);
                    }
                }
            }

            return sb.ToString();
        }

        #endregion Methods
    }
}
