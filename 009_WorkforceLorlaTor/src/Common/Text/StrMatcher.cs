using System;

namespace RENDALOR.Common.Text
{
    /// <summary>
    /// Decides which characters a StrTokenizer treats specially (ignored or trimmed).
    /// </summary>
    public class StrMatcher
    {
        /// <summary>
        /// Matches no character.
        /// </summary>
        public static readonly StrMatcher NoneMatcher = new StrMatcher(c => false);

        /// <summary>
        /// Matches white space and control characters (code 32 and below), as String.Trim would
        /// remove them.
        /// </summary>
        public static readonly StrMatcher TrimMatcher = new StrMatcher(c => c <= ' ');

        private readonly Predicate<char> m_match;

        private StrMatcher(Predicate<char> match)
        {
            m_match = match;
        }

        public bool IsMatch(char c)
        {
            return m_match(c);
        }
    }
}
