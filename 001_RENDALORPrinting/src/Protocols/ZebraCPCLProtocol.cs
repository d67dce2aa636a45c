/*
 * Produces printer text commands, each a '! U1' line that ends in CRLF, for TextPrinter. Features
 * with no command here return empty strings, so TextPrinter appends nothing for cut, buzzer,
 * barcode, underline or colour.
 */
using System;
using System.Linq;
using System.Text;

namespace RENDALOR.Printing.Protocols
{
    public class ZebraCPCLProtocol: IPrinterProtocol
    {
        /// <summary>
        /// Returned as the initialisation code and for both double-height states, so double height
        /// on and off both send this same line.
        /// </summary>
        const string DefaultFont = "! U1 SETLP 3 1 1\r\n";

        #region IPrinterProtocol Members

        /// <summary>
        /// Feeds by emitting line breaks: 3 gives three CRLF pairs, and a count of zero or less
        /// gives an empty string.
        /// </summary>
        public string Feed(int numberOfLines)
        {
            var feed = new StringBuilder();
            for (int i = 0; i < numberOfLines; i++)
            {
                feed.Append("\r\n");
            }
            return feed.ToString();
        }

        public string Cut()
        {
            return String.Empty;
        }

        public string Buzzer(string data)
        {
            return String.Empty;
        }

        public string BarCode(string barcode)
        {
            return String.Empty;
        }

        public string InitalisationCode
        {
            get { return DefaultFont; }
            
        }

        public string BoldOn
        {
            get { return "! U1 SETBOLD 1\r\n"; }
        }

        public string BoldOff
        {
            get { return "! U1 SETBOLD 0\r\n"; }
        }

        public string UnderlineOn
        {
            get { return String.Empty; }
        }

        public string UnderlineOff
        {
            get { return String.Empty; }
        }

        public string DoubleHeightOn
        {
            get { return DefaultFont; }
        }

        public string DoubleHeightOff
        {
            get { return DefaultFont; }
        }

        /// <summary>
        /// The bold and spacing commands come in on/off pairs, which TextPrinter emits around
        /// styled text.
        /// </summary>
        public string DoubleWidthOn
        {
            get { return "! U1 SETSP 10\r\n"; }
        }

        public string DoubleWidthOff
        {
            get { return "! U1 SETSP 0\r\n"; }
        }

        public string AlternateColourOn
        {
            get { return String.Empty; }
        }

        public string AlternateColourOff
        {
            get { return String.Empty; }
        }

        #endregion
    }
}
