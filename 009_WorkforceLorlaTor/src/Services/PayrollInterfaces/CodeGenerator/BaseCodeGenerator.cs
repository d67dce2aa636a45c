/*
 * Builds payroll codes from free text by keeping only letters and digits in upper case and cutting
 * the result to a maximum length. For a level above zero it also appends a one-character level
 * marker while staying within that length. Subclasses supply the employee-specific input through
 * GenerateEmployeeCode.
 */
namespace Workforce.LorlaTor.Services.PayrollInterfaces.CodeGenerator
{
    using System;
    using System.Globalization;
    using System.Text;
    using Workforce.LorlaTor.Core;

    public abstract class BaseCodeGenerator : IPayrollCodeGenerater
    {
        private int seedValue = 0;

        public abstract string GenerateEmployeeCode(string locationCode, Employee employee, int level);

        public int Seed
        {
            get { return seedValue; }
            set { seedValue = value; }
        }

        public virtual string GenerateCode(string input, int maximumLength, int level)
        {
            string output = input.ToUpperInvariant();

            StringBuilder base32Builder = new StringBuilder();

            // Spaces, hyphens, apostrophes and other punctuation are dropped here, so "O'Neil-Ray"
            // becomes "ONEILRAY".
            foreach (char c in output)
            {
                if (char.IsLetterOrDigit(c))
                {
                    base32Builder.Append(c);
                }
            }

            string base32Result = base32Builder.ToString();

            if (base32Result.Length > maximumLength)
            {
                base32Result = StringUtilities.Left(base32Result.TrimEnd(' '), maximumLength);
            }

            char levelCode = ' ';
            // Levels 10 and up map to letters by character code, so 10 + 55 = 65 gives 'A' and 11
            // gives 'B'. Lower levels use their first digit.
            if (level > 9)
            {
                levelCode = Convert.ToChar( (ushort)level + 55);
            }
            else
            {
                levelCode = level.ToString(CultureInfo.InvariantCulture)[0];
            }

            // At full length the last character is replaced instead of appended: with a maximum of
            // 10, "SMITHJOHNX" at level 2 becomes "SMITHJOHN2". A level of 0 or below adds no
            // marker.
            if (level > 0)
            {
                if (base32Result.Length < maximumLength)
                {
                    base32Result = base32Result + levelCode;
                }
                else
                {
                    base32Result = StringUtilities.Left(base32Result, base32Result.Length - 1);
                    base32Result = base32Result + levelCode;
                }
            }

            return base32Result;
        }

    }
}
