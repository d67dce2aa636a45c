/*
 * Extension helpers that fit text to fixed-width docket lines by cutting at a word boundary,
 * centring, right-aligning or wrapping; each works alone and returns a new string.
 */
using System;
using System.Linq;
using System.Text;

namespace RENDALOR.Printing.Core
{
	public static class StringPrintUtilities
	{
		/// <summary>
		/// Output never exceeds maxLength, which must be at least appendWhenCut.Length or Substring
		/// throws. Example: "Chicken parmigiana", "...", 15 cuts to "Chicken parm", backs up to the
		/// space at 7, giving "Chicken...".
		/// </summary>
		public static string SubstringWordCut(this string me, string appendWhenCut, uint maxLength)
        {
            // only apply a cut when the string is oversized
			if (me.Length > maxLength)
			{
				me = me.Substring(0, (int)maxLength - appendWhenCut.Length);
				var wordDelimiters = new[] { ' ', ',', '.', '?', '!', ':', ';', '-', '\n', '\r', '\t' };
				var lastWordIndex = me.LastIndexOfAny(wordDelimiters);

				if (lastWordIndex > 0)
				{
					return me.Substring(0, lastWordIndex).Trim() + appendWhenCut;
				}
				else
				{
					return me + appendWhenCut;
				}
			}
			else
				return me;
		}

		public static string Centre(this string me, int lineLength)
		{
            // only apply a centre alignment when the string fits
			if (me.Length < lineLength)
			{
				string trimmedString = me.Trim();

				// Odd leftovers go to the right: "TOTAL" in 12 gets 3 spaces before and 4 after.
				int spaces = (lineLength - trimmedString.Length) / 2;

				var spaceBuilder = new StringBuilder(lineLength);

				for (int i = 0; i < spaces; i++)
					spaceBuilder.Append(" ");

				spaceBuilder.Append(trimmedString);

				return spaceBuilder.ToString().PadRight(lineLength);
			}
			else
				return me;
		}

		public static string Right(this string me, int lineLength)
		{
			return me.Trim().PadLeft(lineLength);
		}

		public static string Wrap(this string me, int lineLength)
		{
			// lets remove cr/lf
			me = me.Replace("\r\n", "");

			var length = me.Length;
			var result = new StringBuilder();

			if (length > lineLength)
			{
				var offset = 0;

				// Loops while at least one full line remains, breaking at the last comma, space or
				// colon in each window and dropping that character: "Extra cheese, no onion" at 10
				// gives "Extra", "cheese,", "no onion".
				while (((length - offset) / lineLength) >= 1)
				{
					var breakPoint = me.Substring(offset, lineLength).LastIndexOfAny(new[] { ',', ' ', ':' });
					if (breakPoint < 0)
					{
						result.AppendLine(me.Substring(offset, lineLength));
						offset += lineLength;
						continue;
					}
					result.AppendLine(me.Substring(offset, breakPoint));
					offset += (breakPoint + 1);
				}

				result.Append(me.Substring(offset));
			}
			else
			{
				result.Append(me);
			}

			return result.ToString();
		}
	}
}
