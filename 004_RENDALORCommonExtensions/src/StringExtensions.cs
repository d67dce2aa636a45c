/*
 * Supplies string helpers in three groups: slicing by position (Left, Right, Mid and two helpers
 * that take an end index), word wrapping, and word-level case changes and initials. Wrap calls the
 * static three-argument Substring helper, which takes an end index rather than a length.
 * Capitalise, Uncapitalize and Initials all use IsDelimiter, so a null delimiter array means any
 * whitespace and an explicit array means only those characters. CapitaliseFully lowercases the
 * text and then passes it to Capitalise. Every method returns a new string and keeps no state
 * between calls.
 */
using System;
using System.Text;
using System.Linq;

namespace RENDALOR.Common.Extensions
{
    public static class StringExtensions
    {
        /// <summary>
        /// Returns a substring of the selected string
        /// </summary>
        /// <param name="me">String to search through</param>
        /// <param name="length">Number of characters to return</param>
        /// <returns>Substring of the selected string, or an empty string if length is -1.</returns>
        public static string Left(this string me, int length)
        {
            // -1 is the only negative length given its own meaning. Any other negative value goes
            // on to Substring, which throws ArgumentOutOfRangeException.
            if(length == -1)
            {
                return string.Empty;
            }

            // A length past the end is clamped, so "abc".Left(5) returns "abc" and does not throw.
            length = length > me.Length ? me.Length : length;
            return me.Substring(0, length);
        }

        /// <summary>
        /// Returns the rightmost characters of the selected string
        /// </summary>
        /// <param name="me">String to search through</param>
        /// <param name="length">Number of characters to return</param>
        /// <returns>Substring of the selected string</returns>
        public static string Right(this string me, int length)
        {
            // Unlike Left, a length longer than the string gives an empty result, not the whole
            // string: "abc".Right(5) returns "". A negative length reaches Substring and throws.
            if (length > me.Length)
            {
                return string.Empty;
            }

            // For "hello" and length 2, the start is 5 - 2 = 3, which returns "lo".
            return me.Substring(me.Length - length, length);
        }

        /// <summary>
        /// Returns a portion of the given string for the given length.
        /// </summary>
        /// <param name="me">String to search through</param>
        /// <param name="startIndex">Position at which to start the substring.</param>
        /// <param name="length">Length of the string to extract. </param>
        /// <returns>The portion of the given string for the given length.</returns>
        public static string Mid(this string me, int startIndex, int length)
        {
            // Allow substring to return base on parameters.
            if (startIndex < me.Length)
            {
                // Only the start index is checked. If startIndex + length runs past the end, or
                // startIndex is negative, Substring throws. "hello".Mid(1, 3) returns "ell".
                return me.Substring(startIndex, length);
            }
            
            return string.Empty;
        }

        /// <summary>
        /// Returns a portion of the given string from given starting position.
        /// </summary>
        /// <param name="me">String to search through</param>
        /// <param name="startIndex">Position from which to return the substring.</param>
        /// <returns>The portion of the given string from given starting position.</returns>
        public static string Mid(this string me, int startIndex)
        {
            // Allow substring to return base on parameters.
            if (startIndex < me.Length)
            {
                // A start at or past the end gives an empty string rather than an exception.
                // "hello".Mid(2) returns "llo".
                return me.Substring(startIndex);
            }

            return string.Empty;
        }

        /// <summary>
        /// Copies the characters from srcBegin up to but not including srcEnd into dst, starting at
        /// dstBegin. For "hello" with srcBegin 1 and srcEnd 3, 'e' and 'l' are written.
        /// </summary>
        public static void GetChars(this string src, int srcBegin, int srcEnd, Char[] dst, int dstBegin)
        {
            // Checks every bound before copying, so nothing is written to dst unless the whole
            // range fits. srcBegin equal to srcEnd is allowed and copies nothing.
            if ((srcBegin < 0) || (srcBegin > srcEnd) || (srcEnd > src.Length) ||
                (dstBegin < 0) || (dstBegin + (srcEnd - srcBegin) > dst.Length))
            {  
                throw new ArgumentException("StringIndexOutOfBoundsException"); 
            } 

            Array.Copy(src.ToCharArray(), srcBegin, dst, dstBegin, srcEnd-srcBegin);
        }

        /// <summary for="String.substring" version="1.0">
        /// Returns a substring.
        /// @param int start of the substring.
        /// @param int end of the substring.
        /// @return a substring.
        /// </summary>
        public static string Substring(this string input, int start, int finish) {
            // The range is end-exclusive: start 1 and finish 3 on "hello" give "el". Wrap calls
            // this in static form, Substring(str, start, end). A call written as s.Substring(a, b)
            // binds to string's own length-based method instead, because instance methods win over
            // extension methods.
            return new String(input.ToCharArray(), start, finish - start);
        }

        /// <summary>
        /// <p>
        /// Wraps a single line of text, identifying words by <code>' '</code>.
        /// </p>
        /// 
        /// <p>
        /// New lines will be separated by the system property line separator.
        /// </p>
        /// 
        /// <pre>
        /// WordUtils.wrap(null, *) = null
        /// WordUtils.wrap("", 20) = ""
        /// </pre>
        /// </summary>
        /// <param name="str">the String to be word wrapped, may be null</param>
        /// <param name="wrapLength">the column to wrap the words at, less than 1 is treated as 1</param>
        /// <returns>a line with newlines inserted, <code>null</code> if null input</returns>
        public static string Wrap(this string str, int wrapLength)
        {
            // A null newLineStr selects Environment.NewLine, and long words are left whole.
            return str.Wrap(wrapLength, null, false);
        }

        /// <summary>
        /// <p>
        /// Wraps a single line of text, identifying words by <code>' '</code>.
        /// </p>
        /// 
        /// <p>
        /// Leading spaces on a new line are stripped.
        /// Trailing spaces are not stripped.
        /// </p>
        /// 
        /// <pre>
        /// WordUtils.wrap(null, *, *, *) = null
        /// WordUtils.wrap("", 20, "", false) = ""
        /// </pre>
        /// </summary>
        /// <param name="str">the String to be word wrapped, may be null</param>
        /// <param name="wrapLength">the column to wrap the words at, less than 1 is treated as 1</param>
        /// <param name="newLineStr">the string to insert for a new line, <code>null</code> uses the system property line separator</param>
        /// <param name="wrapLongWords">true if long words (such as URLs) should be wrapped</param>
        /// <returns>a line with newlines inserted, <code>null</code> if null input</returns>
        public static string Wrap(this string str, int wrapLength, string newLineStr, bool wrapLongWords)
        {
            // Null input gives null before any other argument is looked at.
            if (str == null)
            {
                return null;
            }

            if (newLineStr == null)
            {
                newLineStr = Environment.NewLine;
            }

            // Values below 1 are raised to 1, so every line keeps at least one character and the
            // loop always moves forward.
            if (wrapLength < 1)
            {
                wrapLength = 1;
            }

            int inputLineLength = str.Length;
            int offset = 0;
            // The extra 32 characters of capacity leave room for inserted line breaks, so short
            // inputs don't make the buffer grow.
            StringBuilder wrappedLine = new StringBuilder(inputLineLength + 32);

            // Loops only while the unprocessed text is longer than one line. Because of this, the
            // index wrapLength + offset used below is always inside the string.
            while (inputLineLength - offset > wrapLength)
            {
                // Spaces at the start of each new line are skipped one at a time and never
                // written.
                if (str[offset] == ' ')
                {
                    offset++;
                    continue;
                }
                // Searches backwards from the character just past the line limit, so a space
                // exactly at the limit also counts as a break point.
                int spaceToWrapAt = str.LastIndexOf(' ', wrapLength + offset);

                // Worked case: "the quick brown" with wrapLength 10. The search from index 10
                // finds the space at 9, "the quick" is written, and offset moves to 10. The
                // remaining "brown" is short enough to pass through, giving "the quick", a
                // newline, then "brown".
                if (spaceToWrapAt >= offset)
                {
                    // normal case
                    wrappedLine.Append(Substring(str, offset, spaceToWrapAt));
                    wrappedLine.Append(newLineStr);
                    // Moves one past the space, so the space used for the break is dropped and not
                    // carried to the next line.
                    offset = spaceToWrapAt + 1;

                }
                else
                {
                    // really long word or URL
                    if (wrapLongWords)
                    {
                        // wrap really long word one line at a time
                        wrappedLine.Append(Substring(str, offset, wrapLength + offset));
                        wrappedLine.Append(newLineStr);
                        // Cuts exactly wrapLength characters from the word. A word of 25
                        // characters at width 10 becomes lines of 10, 10 and 5.
                        offset += wrapLength;
                    }
                    else
                    {
                        // do not wrap really long word, just extend beyond limit
                        spaceToWrapAt = str.IndexOf(' ', wrapLength + offset);

                        // Looks forward for the first space after the limit, so the whole long
                        // word stays on one over-long line.
                        if (spaceToWrapAt >= 0)
                        {
                            wrappedLine.Append(Substring(str, offset, spaceToWrapAt));
                            wrappedLine.Append(newLineStr);
                            offset = spaceToWrapAt + 1;
                        }
                        else
                        {
                            wrappedLine.Append(str.Substring(offset));
                            // No space is left, so the rest of the text is written as it is and
                            // offset is set to the end so the loop ends.
                            offset = inputLineLength;
                        }
                    }
                }
            }
            // Whatever is left in line is short enough to just pass through
            wrappedLine.Append(str.Substring(offset));

            // The last piece is appended without the leading-space skip, so a space that starts it
            // is kept.
            return wrappedLine.ToString();
        }

        //--------------------------------------------------------------------------
        /// <summary>
        /// <p>Capitalizes all the whitespace separated words in a String.
        /// Only the first letter of each word is changed. To convert the 
        /// rest of each word to lowercase at the same time, 
        /// use {@link #capitalizeFully(String)}.</p> 
        /// 
        /// <p>Whitespace is defined by {@link Character#isWhitespace(char)}.
        /// A <code>null</code> input String returns <code>null</code>.
        /// Capitalization uses the unicode title case, normally equivalent to
        /// upper case.</p>
        /// 
        /// <pre>
        /// WordUtils.capitalize(null)        = null
        /// WordUtils.capitalize("")          = ""
        /// WordUtils.capitalize("i am FINE") = "I Am FINE"
        /// </pre> 
        /// 
        /// @param str the String to capitalize, may be null
        /// @return capitalized String, <code>null</code> if null String input
        /// @see #uncapitalize(String)
        /// @see #capitalizeFully(String)
        /// </summary>
        public static string Capitalise(this string str)
        {
            // A null argument binds to the params array itself, so delimiters is null and
            // IsDelimiter treats any whitespace as a word break.
            return str.Capitalise(null);
        }

        /// <summary>
        /// <p>Capitalizes all the delimiter separated words in a String.
        /// Only the first letter of each word is changed. To convert the 
        /// rest of each word to lowercase at the same time, 
        /// use {@link #capitalizeFully(String, char[])}.</p>
        /// 
        /// <p>The delimiters represent a set of characters understood to separate words.
        /// The first string character and the first non-delimiter character after a
        /// delimiter will be capitalized. </p>
        /// 
        /// <p>A <code>null</code> input String returns <code>null</code>.
        /// Capitalization uses the unicode title case, normally equivalent to
        /// upper case.</p>
        /// 
        /// <pre>
        /// WordUtils.capitalize(null, *)            = null
        /// WordUtils.capitalize("", *)              = ""
        /// WordUtils.capitalize(*, new char[0])     = *
        /// WordUtils.capitalize("i am fine", null)  = "I Am Fine"
        /// WordUtils.capitalize("i aM.fine", {'.'}) = "I aM.Fine"
        /// </pre> 
        /// 
        /// @param str the String to capitalize, may be null
        /// @param delimiters set of characters to determine capitalization, null means whitespace
        /// @return capitalized String, <code>null</code> if null String input
        /// @see #uncapitalize(String)
        /// @see #capitalizeFully(String)
        /// @since 2.1
        /// </summary>
        public static string Capitalise(this string str, params char[] delimiters)
        {
            int delimLen = (delimiters == null ? -1 : delimiters.Length);
            // Null or empty text and an empty delimiter array both return the input unchanged.
            // Only a null array falls back to whitespace.
            if (string.IsNullOrEmpty(str) || delimLen == 0)
            {
                return str;
            }

            char[] buffer = str.ToCharArray();
            // Starts as true, so the first non-delimiter character of the string is capitalised
            // even without a delimiter before it.
            bool capitalizeNext = true;

            for (int i = 0; i < buffer.Length; i++)
            {
                char ch = buffer[i];
                // A run of delimiters just keeps the flag set, so "a  b" capitalises both letters.
                if (IsDelimiter(ch, delimiters))
                {
                    capitalizeNext = true;
                }
                else if (capitalizeNext)
                {
                    // Uses the invariant culture, so the result doesn't depend on the thread's
                    // culture. For "a-b c" with delimiters {'-'} the result is "A-B c", because
                    // the space is not a delimiter.
                    buffer[i] = char.ToUpperInvariant(ch);
                    capitalizeNext = false;
                }
            }

            return new string(buffer);
        }

        //--------------------------------------------------------------------------
        /// <summary>
        /// <p>Converts all the whitespace separated words in a String into capitalized words,
        /// that is each word is made up of a titlecase character and then a series of
        /// lowercase characters.  </p> 
        /// 
        /// <p>Whitespace is defined by {@link Character#isWhitespace(char)}.
        /// A <code>null</code> input String returns <code>null</code>.
        /// Capitalization uses the unicode title case, normally equivalent to
        /// upper case.</p>
        /// 
        /// <pre>
        /// WordUtils.capitalizeFully(null)        = null
        /// WordUtils.capitalizeFully("")          = ""
        /// WordUtils.capitalizeFully("i am FINE") = "I Am Fine"
        /// </pre> 
        /// 
        /// @param str  the String to capitalize, may be null
        /// @return capitalized String, <code>null</code> if null String input
        /// </summary>
        public static string CapitaliseFully(this string str)
        {
            // The null argument becomes a null delimiter array, which means whitespace.
            return str.CapitaliseFully(null);
        }

        /// <summary>
        /// <p>Converts all the delimiter separated words in a String into capitalized words,
        /// that is each word is made up of a titlecase character and then a series of
        /// lowercase characters.</p> 
        /// 
        /// <p>The delimiters represent a set of characters understood to separate words.
        /// The first string character and the first non-delimiter character after a
        /// delimiter will be capitalized. </p>
        /// 
        /// <p>A <code>null</code> input String returns <code>null</code>.
        /// Capitalization uses the unicode title case, normally equivalent to
        /// upper case.</p>
        /// 
        /// <pre>
        /// WordUtils.capitalizeFully(null, *)            = null
        /// WordUtils.capitalizeFully("", *)              = ""
        /// WordUtils.capitalizeFully(*, null)            = *
        /// WordUtils.capitalizeFully(*, new char[0])     = *
        /// WordUtils.capitalizeFully("i aM.fine", {'.'}) = "I am.Fine"
        /// </pre> 
        /// 
        /// @param str  the String to capitalize, may be null
        /// @param delimiters  set of characters to determine capitalization, null means whitespace
        /// @return capitalized String, <code>null</code> if null String input
        /// @since 2.1
        /// </summary>
        public static string CapitaliseFully(this string str, params char[] delimiters)
        {
            int delimLen = (delimiters == null ? -1 : delimiters.Length);
            // Uses the same guards as Capitalise. A null array passes and is handed on to mean
            // whitespace.
            if (string.IsNullOrEmpty(str) || delimLen == 0)
            {
                return str;
            }

            // Lowercasing everything first means only the characters Capitalise raises stay upper
            // case: "i am FINE" becomes "I Am Fine".
            str = str.ToLowerInvariant();
            return str.Capitalise(delimiters);
        }

        //--------------------------------------------------------------------------
        /// <summary>
        /// <p>Uncapitalizes all the whitespace separated words in a String.
        /// Only the first letter of each word is changed.</p>
        /// 
        /// <p>Whitespace is defined by {@link Character#isWhitespace(char)}.
        /// A <code>null</code> input String returns <code>null</code>.</p>
        /// 
        /// <pre>
        /// WordUtils.uncapitalize(null)        = null
        /// WordUtils.uncapitalize("")          = ""
        /// WordUtils.uncapitalize("I am FINE") = "i am fINE"
        /// </pre> 
        /// 
        /// @param str the String to uncapitalize, may be null
        /// @return uncapitalized String, <code>null</code> if null String input
        /// @see #capitalize(String)
        /// </summary>
        public static string Uncapitalize(this string str)
        {
            // As with Capitalise, null binds to the params array, which means whitespace.
            return str.Uncapitalize(null);
        }

        /// <summary>
        /// <p>Uncapitalizes all the whitespace separated words in a String.
        /// Only the first letter of each word is changed.</p>
        /// 
        /// <p>The delimiters represent a set of characters understood to separate words.
        /// The first string character and the first non-delimiter character after a
        /// delimiter will be uncapitalized. </p>
        /// 
        /// <p>A <code>null</code> input String returns <code>null</code>.</p>
        /// 
        /// <pre>
        /// WordUtils.uncapitalize(null, null)       = null
        /// WordUtils.uncapitalize("", null)         = ""
        /// WordUtils.uncapitalize("I Am.Fine", {'.'}) = "i Am.fine"
        /// </pre> 
        /// 
        /// @param str the String to uncapitalize, may be null
        /// @param delimiters set of characters to determine uncapitalization, null means whitespace
        /// @return uncapitalized String, <code>null</code> if null String input
        /// @see #capitalize(String)
        /// @since 2.1
        /// </summary>
        public static string Uncapitalize(this string str, params char[] delimiters)
        {
            int delimLen = (delimiters == null ? -1 : delimiters.Length);
            // Null or empty text and an empty delimiter array are returned unchanged.
            if (string.IsNullOrEmpty(str) || delimLen == 0)
            {
                return str;
            }

            char[] buffer = str.ToCharArray();
            // Mirrors Capitalise: the first character of each word is lowercased with the
            // invariant culture, and the rest of the word is not touched.
            bool uncapitalizeNext = true;

            for (int i = 0; i < buffer.Length; i++)
            {
                char ch = buffer[i];
                if (IsDelimiter(ch, delimiters))
                {
                    uncapitalizeNext = true;
                }
                else if (uncapitalizeNext)
                {
                    buffer[i] = char.ToLowerInvariant(ch);
                    uncapitalizeNext = false;
                }
            }
            return new string(buffer);
        }

        //--------------------------------------------------------------------------
        /// <summary>
        /// <p>Extracts the initial characters from each word in the <code>String</code>.</p>
        /// 
        /// <p>All first characters after whitespace are returned as a new string. 
        /// Their case is not changed.</p>
        /// 
        /// <p>Whitespace is defined by {@link Character#isWhitespace(char)}.
        /// A <code>null</code> input String returns <code>null</code>.</p>
        /// 
        /// <pre>
        /// WordUtils.initials(null)          = null
        /// WordUtils.initials("")            = ""
        /// WordUtils.initials("Ben John Lee")  = "BJL"
        /// WordUtils.initials("Ben J.Lee")     = "BJ"
        /// </pre>
        /// 
        /// @param str  the String to get initials from, may be null
        /// @return String of initial characters, <code>null</code> if null String input
        /// @since 2.2
        /// </summary>
        public static string Initials(this string str)
        {
            // The null argument selects whitespace as the word separator.
            return str.Initials(null);
        }

        //--------------------------------------------------------------------------
        /// <summary>
        /// <p>Extracts the initial characters from each word in the <code>String</code>.</p>
        /// 
        /// <p>The first letter of each word is delimited by space characters.
        /// If the <code>delimiters</code> array is null, then Whitespace is
        /// used. Otherwise the specified array is used to determine delimiters.</p>
        /// 
        /// <p>All first characters after the delimiters are returned as a new
        /// string. Their case is not changed.</p>
        /// 
        /// <p>If the delimiters array is empty, then an empty string is
        /// returned. Non-space delimiters should be explicitly passed in
        /// the array in order to utilise them.</p>
        /// 
        /// <pre>
        /// WordUtils.initials(null, *)                = null
        /// WordUtils.initials("", *)                  = ""
        /// WordUtils.initials("Ben John Lee", null)   = "BJL"
        /// WordUtils.initials("Ben J.Lee", null)      = "BJ"
        /// WordUtils.initials("Ben J.Lee", [' ','.']) = "BJL"
        /// WordUtils.initials(*, new char[0])         = ""
        /// </pre>
        /// 
        /// @param str  the String to get initials from, may be null
        /// @param delimiters  set of characters to determine words, null means whitespace
        /// @return String of initial characters, <code>null</code> if null String input
        /// @see #initials(String)
        /// @since 2.2
        /// </summary>
        public static string Initials(this string str, params char[] delimiters)
        {
            // Null and empty input come back as they are.
            if (string.IsNullOrEmpty(str))
            {
                return str;
            }

            // An explicit empty delimiter array gives an empty string. This differs from
            // Capitalise, which returns the input unchanged in that case.
            if (delimiters != null && delimiters.Length == 0)
            {
                return string.Empty;
            }
            int strLen = str.Length;
            // Words need at least one delimiter between them, so a string of n characters holds at
            // most n/2 + 1 initials. For example, "a b c" has 5 characters and 3 initials.
            char[] buf = new char[(strLen / 2) + 1];
            int count = 0;
            // Starts true so the first character of the string counts as an initial.
            bool lastWasGap = true;
            for (int i = 0; i < strLen; i++)
            {
                char ch = str[i];

                if (IsDelimiter(ch, delimiters))
                {
                    lastWasGap = true;
                }
                else if (lastWasGap)
                {
                    // Only the first character after a gap is taken, and its case is kept.
                    buf[count++] = ch;
                    lastWasGap = false;
                }
            }

            // Builds the result from the filled part of the buffer only.
            return new string(buf, 0, count);
        }
        /// <summary>
        /// A null array means char.IsWhiteSpace. Otherwise the array is searched one element at a
        /// time, so only exact matches count and whitespace is no longer a delimiter unless it is
        /// listed.
        /// </summary>
        private static bool IsDelimiter(char ch, char[] delimiters)
        {
            if (delimiters == null)
            {
                return char.IsWhiteSpace(ch);
            }

            foreach (char delimiter in delimiters)
            {
                if (ch == delimiter)
                {
                    return true;
                }
            }

            return false;
        }


        /// <summary>
        /// Returns a copy of the string without any of the given characters:
        /// "a-b_c".RemoveChars('-', '_') gives "abc". Calling it with no characters returns an
        /// unchanged copy.
        /// </summary>
        public static string RemoveChars(this string me, params char[] value)
        {
            var values = new StringBuilder();

            foreach(var c in me)
            {
                // Each character is checked against the whole set, so the time grows with string
                // length times set size.
                if(!value.Any(o => o == c))
                {
                    values.Append(c);
                }
            }

            return values.ToString();
        }
    }
}
