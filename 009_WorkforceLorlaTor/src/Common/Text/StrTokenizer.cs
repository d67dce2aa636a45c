using System.Collections.Generic;
using System.Text;

namespace RENDALOR.Common.Text
{
    /// <summary>
    /// Splits a line of delimited text (such as a CSV line) into tokens. A token may be quoted
    /// with the quote character so that it can hold delimiters; a doubled quote inside quotes
    /// stands for one quote. Characters the trimmer matches are removed from the start and end of
    /// a token outside quotes, and characters the ignored matcher matches are dropped outside
    /// quotes. A line that ends with a delimiter has an empty last token.
    /// </summary>
    public class StrTokenizer
    {
        private char m_delimiter = ',';
        private char m_quote = '"';
        private StrMatcher m_ignored = StrMatcher.NoneMatcher;
        private StrMatcher m_trimmer = StrMatcher.NoneMatcher;
        private bool m_emptyAsNull;
        private bool m_ignoreEmptyTokens = true;
        private string m_text = string.Empty;
        private string[] m_tokens;

        public StrTokenizer()
        {
        }

        public StrTokenizer SetDelimiterChar(char delimiter)
        {
            m_delimiter = delimiter;
            return this;
        }

        public StrTokenizer SetQuoteChar(char quote)
        {
            m_quote = quote;
            return this;
        }

        public StrTokenizer SetIgnoredMatcher(StrMatcher ignored)
        {
            m_ignored = ignored ?? StrMatcher.NoneMatcher;
            return this;
        }

        public StrTokenizer SetTrimmerMatcher(StrMatcher trimmer)
        {
            m_trimmer = trimmer ?? StrMatcher.NoneMatcher;
            return this;
        }

        /// <summary>
        /// When true an empty token is returned as null instead of an empty string.
        /// </summary>
        public StrTokenizer SetEmptyTokenAsNull(bool emptyAsNull)
        {
            m_emptyAsNull = emptyAsNull;
            return this;
        }

        /// <summary>
        /// When true empty tokens are left out of the result.
        /// </summary>
        public StrTokenizer SetIgnoreEmptyTokens(bool ignoreEmptyTokens)
        {
            m_ignoreEmptyTokens = ignoreEmptyTokens;
            return this;
        }

        /// <summary>
        /// Sets the text to tokenize, keeping the delimiter, quote and matcher settings.
        /// </summary>
        public StrTokenizer Reset(string text)
        {
            m_text = text ?? string.Empty;
            m_tokens = null;
            return this;
        }

        public string[] GetTokenArray()
        {
            if (m_tokens == null)
                m_tokens = Tokenize(m_text).ToArray();
            return (string[])m_tokens.Clone();
        }

        private List<string> Tokenize(string text)
        {
            var tokens = new List<string>();
            int pos = 0;
            bool endedOnDelimiter = false;

            while (pos < text.Length)
            {
                var token = new StringBuilder();
                // length of the token without trailing trimmable characters seen outside quotes
                int keep = 0;
                bool quoting = false;
                endedOnDelimiter = false;

                while (pos < text.Length)
                {
                    char c = text[pos];
                    if (quoting)
                    {
                        if (c == m_quote)
                        {
                            if (pos + 1 < text.Length && text[pos + 1] == m_quote)
                            {
                                token.Append(m_quote);
                                pos += 2;
                            }
                            else
                            {
                                quoting = false;
                                pos++;
                            }
                        }
                        else
                        {
                            token.Append(c);
                            pos++;
                        }
                        keep = token.Length;
                        continue;
                    }

                    pos++;
                    if (c == m_delimiter)
                    {
                        endedOnDelimiter = true;
                        break;
                    }
                    if (m_ignored.IsMatch(c))
                        continue;
                    if (c == m_quote)
                    {
                        quoting = true;
                        keep = token.Length;
                        continue;
                    }
                    if (m_trimmer.IsMatch(c))
                    {
                        if (keep > 0)
                            token.Append(c);
                        continue;
                    }
                    token.Append(c);
                    keep = token.Length;
                }

                AddToken(tokens, token.ToString(0, keep));
            }

            if (endedOnDelimiter)
                AddToken(tokens, string.Empty);

            return tokens;
        }

        private void AddToken(List<string> tokens, string token)
        {
            if (token.Length == 0)
            {
                if (m_ignoreEmptyTokens)
                    return;
                if (m_emptyAsNull)
                    token = null;
            }
            tokens.Add(token);
        }
    }
}
