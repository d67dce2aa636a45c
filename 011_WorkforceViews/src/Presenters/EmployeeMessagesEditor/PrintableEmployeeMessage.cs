using System;
using System.Collections.Generic;
using Workforce.Views.Core.Printing;
using Workforce.LorlaTor.Core;

namespace Workforce.Views.Presenters.EmployeeMessagesEditor
{
    public class PrintableEmployeeMessage : IPrintable
    {
        private EmployeeMessage m_message;

        public PrintableEmployeeMessage(EmployeeMessage message)
        {
            m_message = message;
        }

        #region IPrintable Members

        public void Print(PrintElement element)
        {
            element.AddHeader(string.Format("Subject: {0}", m_message.Subject));
            element.AddBlankLine();

            element.AddText("Sent to: ");
            foreach (EmployeeMessageRecipient recipient in m_message.Recipients)
            {
                element.AddText("\t" + recipient.ToString());
            }
            element.AddBlankLine();
            // The date is formatted explicitly as day/month/year so the page does not depend on
            // the machine's regional settings.
            element.AddText(string.Format("Message Date: {0}", m_message.MessageDate.ToString("dd/MM/yyyy HH:mm:ss")));
            element.AddBlankLine();
            element.AddHorizontalRule();
            element.AddBlankLine();

            // Wrapping runs before printing so each wrapped line is passed to AddText on its own.
            IEnumerable<string> lines = WrapLines(m_message.Body);
            foreach (string line in lines)
            {
                element.AddText(line);
            }

            element.AddBlankLine();
            element.AddBlankLine();
            element.AddHorizontalRule();
            element.AddText(string.Format("Printed at {0}", DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss")));
        }

        #endregion

        /// <summary>
        /// Width in characters, not measured from the font, so a line that fits the limit can still
        /// run off the page with wide glyphs.
        /// </summary>
        private static readonly int MaxCharactersPerLine = 82;

        // This function is used to split the message Body into lines that will fit on the page.
        // Lines are split at spaces where possible.
        private IEnumerable<string> WrapLines(string messageBody)
        {
            List<string> retval = new List<string>();
            // Split text into lines ending in CR/LF.
            string[] strings = messageBody.Split(new string[] { "\r\n" }, StringSplitOptions.None);
            foreach (string s in strings)
            {
                // If line == CR/LF then print blank line.
                if (s.Length == 0)
                {
                    // An empty piece comes from two CR/LF pairs in a row, or one at the start or
                    // end, and is kept so the blank line is printed.
                    retval.Add(s);
                    continue;
                }
                
                int iStart = 0;                
                int iLength = MaxCharactersPerLine;
                if (s.Length < iLength)
                {
                    iLength = s.Length;
                }
                string sLine;
                string sLeftover;
                while (iLength > 0)
                {
                    // sLine is iLength characters long starting from iStart.
                    sLine = s.Substring(iStart, iLength); 
                    // sLeftover is the remainder of the line. It may be an empty string.
                    sLeftover = s.Substring(iStart + iLength);

                    // If the line is the maximum length and there is some leftover, try to shorten the
                    // line so that it doesn't split a word.
                    if (iLength == MaxCharactersPerLine && sLeftover.Length > 0 && sLine.IndexOf(' ') >= 0)  
                    {
                        // Trim the last character off the end of sLine until we get a space.
                        while (sLine[sLine.Length - 1] != ' ')  
                        {
                            sLine = sLine.Substring(0, sLine.Length - 1);  
                            iLength--;
                        }
                    }

                    // Trim leading and trailing spaces.
                    sLine = sLine.Trim();

                    // Add this line to the array.
                    retval.Add(sLine);
                    // Increment the start counter.
                    iStart = iStart + iLength;

                    // Recomputing from the same string moves the window on; at the end iLength
                    // becomes 0, which ends the loop even when a trimmed piece was left blank.
                    iLength = s.Length - iStart;
                    if (iLength > MaxCharactersPerLine)
                    {
                        iLength = MaxCharactersPerLine;
                    }
                }
            }

            return retval;
        }
    }
}
