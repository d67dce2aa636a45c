/*
 * Turns a print job into one protocol-specific string for a text printer. Print clears a shared
 * buffer, writes the protocol's initialisation code, then hands each job item to PrintItem.
 * Command items become protocol commands. Text items are wrapped in style on and off codes taken
 * from the layout element that matches the item's attribute, and their text is padded, aligned and
 * wrapped to the line width. The buffer is reused across calls, so one instance builds one job at
 * a time.
 */
using System;
using RENDALOR.Printing.Core;
using RENDALOR.Printing.Protocols;
using RENDALOR.Printing.Layout;
using System.Text;
using System.Globalization;

namespace RENDALOR.Printing.Printers
{
    public class TextPrinter
    {
        IPrinterProtocol m_protocol;
        DocketLayout m_layout;
        /// <summary>
        /// Instance-wide output buffer that every helper writes to; it is cleared only at the start
        /// of Print.
        /// </summary>
        StringBuilder m_buffer = new StringBuilder();

        /// <summary>
        /// Line width in characters, used for alignment and wrapping; it is halved for double-width
        /// elements.
        /// </summary>
        public int CharactersPerLine { get; set; } 

        public TextPrinter(IPrinterProtocol protocol, DocketLayout layout, int charactersPerLine)
        {
            if (protocol == null)
                throw new ArgumentNullException("protocol");

            m_protocol = protocol;

            if (layout == null)
                throw new ArgumentNullException("layout");

            m_layout = layout;

            CharactersPerLine = charactersPerLine;
            
        }

        /// <summary>
        /// Defaults to 40 characters per line.
        /// </summary>
        public TextPrinter(IPrinterProtocol protocol,DocketLayout layout)
            : this(protocol,layout,40)
        {
        }
        
        /// <summary>
        /// Appends nothing for any attribute not listed. Feed parses the item text with the
        /// invariant culture, so "3" passes 3 to the protocol, and non-numeric text throws
        /// FormatException.
        /// </summary>
        void PrintCommand(PrintJobItem item)
        {
            switch (item.Attribute)
            {
                case PrintAttribute.Cut:
                    {
                        m_buffer.Append(m_protocol.Cut());
                    }
                    break;
                case PrintAttribute.Feed:
                    {
                        m_buffer.Append(m_protocol.Feed(Convert.ToInt32(item.Text, CultureInfo.InvariantCulture)));
                    }
                    break;
                case PrintAttribute.Barcode:
                    {
                        m_buffer.Append(m_protocol.BarCode(item.Text));
                    }
                    break;
                case PrintAttribute.Buzzer:
                    {
                        m_buffer.Append(m_protocol.Buzzer(item.Text));
                    }
                    break;

                case PrintAttribute.SetAlternateColour:
                    {
                        m_buffer.Append(m_protocol.AlternateColourOn);
                    }
                    break;

                case PrintAttribute.SetDefaultColour:
                    {
                        m_buffer.Append(m_protocol.AlternateColourOff);
                    }
                    break;
            }
        }

        /// <summary>
        /// Emits on codes in the order bold, underline, double width, double height, then colour.
        /// An attribute with no layout element gets no codes.
        /// </summary>
        void PrintOnCode(PrintJobItem item)
        {
            var styleElement = m_layout.Elements.GetElement(item.Attribute);

            if (styleElement != null)
            {
                if (styleElement.Style.IsBold)
                    m_buffer.Append(m_protocol.BoldOn);
                if (styleElement.Style.IsUnderline)
                    m_buffer.Append(m_protocol.UnderlineOn);
                if (styleElement.Style.IsDoubleWidth)
                    m_buffer.Append(m_protocol.DoubleWidthOn);
                if (styleElement.Style.IsDoubleHeight)
                    m_buffer.Append(m_protocol.DoubleHeightOn);
                if (styleElement.Style.UseAlternateColour)
                    m_buffer.Append(m_protocol.AlternateColourOn);
            }
        }


        /// <summary>
        /// Emits off codes in the same order as PrintOnCode and checks the same style flags, so
        /// each code switched on is switched off.
        /// </summary>
        void PrintOffCode(PrintJobItem item)
        {
            var styleElement = m_layout.Elements.GetElement(item.Attribute);

            if (styleElement != null)
            {
                if (styleElement.Style.IsBold ) 
                    m_buffer.Append(m_protocol.BoldOff);
                if (styleElement.Style.IsUnderline) 
                    m_buffer.Append(m_protocol.UnderlineOff);
                if (styleElement.Style.IsDoubleWidth) 
                    m_buffer.Append(m_protocol.DoubleWidthOff);
                if (styleElement.Style.IsDoubleHeight)
                    m_buffer.Append(m_protocol.DoubleHeightOff);
                if ( styleElement.Style.UseAlternateColour)
                    m_buffer.Append(m_protocol.AlternateColourOff);
            }
        }

        /// <summary>
        /// A nonzero width pads the text through String.Format: width 4 turns "7" into "   7", or
        /// into "7   " when IsJustified flips the sign. Prefix and suffix are added after padding,
        /// so they sit outside the padded field.
        /// </summary>
        private string FormattedText(PrintJobItem item)
        {
            string text = item.Text;

            var element = m_layout.Elements.GetElement(item.Attribute);

            if (element != null)
            {
                if (element.Style.Width != 0)
                {
                    string s = "{0," + element.Style.Width.ToString() + "}";

                    if (element.IsJustified)
                    {
                        s = "{0,-" + element.Style.Width.ToString() + "}";
                    }
                    
                    text = String.Format(s, item.Text);
                }

                if (!String.IsNullOrEmpty(element.Style.Prefix))
                {
                    text = element.Style.Prefix + text;
                }

                if (!String.IsNullOrEmpty(element.Style.Suffix))
                {
                    text += element.Style.Suffix;
                }

                // A double-width element gets half the line, so 40 becomes 20. Odd widths round
                // down, so 41 also becomes 20.
                int maximumWidth = CharactersPerLine;
                if (element.Style.IsDoubleWidth)
                    maximumWidth /= 2;
                
                
                switch (element.Style.TextAlignment)
                {
                    case TextAlignment.Center:
                        text = StringPrintUtilities.Centre(text,maximumWidth);
                        break;
                    case TextAlignment.Right:
                        text = StringPrintUtilities.Right(text,maximumWidth);
                        break;
                    default:
                        break;
                }

                // Alignment and wrapping use the same reduced width, and left alignment leaves the
                // text unchanged before wrapping.
                return StringPrintUtilities.Wrap(text,maximumWidth);
                
            }
            else
                return text;
        }

        /// <summary>
        /// Style codes surround only the text, so the line break added afterwards is emitted after
        /// the styles are switched off.
        /// </summary>
        private void PrintItem(PrintJobItem item)
        {
            if (item.IsCommand )
            {
                PrintCommand(item);
            }
            else
            {
                PrintOnCode(item);
                m_buffer.Append(FormattedText(item));
                PrintOffCode(item); 

                if (item.IsNewLine)
                {
                    m_buffer.Append("\r\n");
                }
            }
        }

        public string Print(PrintJob printJob)
        {

            // Clearing here discards the output of the previous job.
            m_buffer.Length = 0;

            m_buffer.Append(m_protocol.InitalisationCode);

            foreach (var item in printJob.PrintJobItems)
            {
                PrintItem(item);
            }
            // A closing line break and a second copy of the initialisation code end the job, so it
            // ends with the same string it began with.
            m_buffer.Append("\r\n");

            m_buffer.Append(m_protocol.InitalisationCode);

            return m_buffer.ToString();
        }
    }
}
