/*
 * Prints a list of IPrintable objects page by page as a PrintDocument, drawing a header and a
 * footer on every page. OnBeginPrint wraps each added object in a PrintElement, calls its Print,
 * and resets the page number and the index of the next element. OnPrintPage draws the header and
 * footer, fills the space between them with whole elements from that index, and requests another
 * page when the next element no longer fits. Text primitives call back into ReplaceTokens,
 * PrintFont and PrintBrush while drawing, so they see the number of the page being drawn.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;

namespace Workforce.Views.Core.Printing
{
    public class PrintEngine : PrintDocument
    {
        #region DataMembers

        private List<IPrintable> m_printObjects = new List<IPrintable>();

        private Brush m_printBrush = Brushes.Black;
        private Font m_printFont = new Font("Arial", 10);
        private List<PrintElement> m_printElements;

        private PrintElement m_header;
        private PrintElement m_footer;

        /// <summary>
        /// Increased at the start of each page, so the first page is 1; ReplaceTokens reads it.
        /// </summary>
        private Int32 m_pageNumber;

        /// <summary>
        /// Index into m_printElements of the next element to draw; it carries over between
        /// OnPrintPage calls so each page resumes where the previous one stopped.
        /// </summary>
        private Int32 m_printIndex;

        #endregion

        public PrintEngine()
        {
            // The header starts empty; the footer gets a blank line, a rule and a page-number line
            // whose token is filled in on each page.
            m_header = new PrintElement(null);
            m_footer = new PrintElement(null);
            m_footer.AddBlankLine();
            m_footer.AddHorizontalRule();
            m_footer.AddText("Page: [pagenum]");
        }

        public PrintElement Header
        {
            get { return m_header; }
        }


        public PrintElement Footer
        {
            get { return m_footer; }
        }

        protected override void OnBeginPrint(PrintEventArgs e)
        {
            // Elements are rebuilt on every print run, so a preview followed by a real print
            // starts again from page 1 and the first element.
            m_printElements = new List<PrintElement>();
            m_pageNumber = 0;
            m_printIndex = 0;

            m_printObjects.ForEach(printObject => 
            {
                PrintElement printElement = new PrintElement(printObject);
                m_printElements.Add(printElement);
                printElement.Print();
            });
        }


        protected override void OnPrintPage(PrintPageEventArgs e)
        {
            m_pageNumber++;

            float yPos = 0;

            float headerHeight = m_header.CalculateHeight(this, e.Graphics);
            m_header.Draw(this, e.MarginBounds.Top, e.Graphics, e.MarginBounds);

            float footerHeight  = m_footer.CalculateHeight(this, e.Graphics);

            // The footer is placed so that its bottom meets the bottom margin.
            m_footer.Draw(this, e.MarginBounds.Bottom - footerHeight, e.Graphics, e.MarginBounds);


            // Draw remaining data lines to the page
            Rectangle printableBounds = new Rectangle(e.MarginBounds.Left, (Int32)(e.MarginBounds .Top + headerHeight), e.MarginBounds.Width, (Int32)(e.MarginBounds.Height - footerHeight - headerHeight));

            yPos =  printableBounds.Top;

            bool morePagesToPrint = false;
            Int32 printedElementsInPage = 0;

            while (m_printIndex < m_printElements.Count)
            {
                PrintElement curElement = m_printElements[m_printIndex];
                float height = curElement.CalculateHeight(this, e.Graphics);

                // Example: with a printable bottom of 1000, yPos 950 and height 80, the element
                // moves to the next page. The first element on a page is always drawn, even if it
                // is taller than the space, so an oversized element cannot keep pages coming
                // forever.
                if ((yPos + height) > printableBounds.Bottom && printedElementsInPage != 0)
                {
                    morePagesToPrint = true;
                    break;
                }

                curElement.Draw(this, yPos, e.Graphics, printableBounds);

                yPos += height;

                m_printIndex++;
                printedElementsInPage++;
            }

            e.HasMorePages = morePagesToPrint;
        }

        public void ShowPrintPreview()
        {
            using (PrintPreviewDialog previewDialog = new PrintPreviewDialog())
            {
                previewDialog.Document = this;
                previewDialog.ShowDialog();
            }
        }

        public void AddPrintObject(IPrintable printObject)
        {
            m_printObjects.Add(printObject);
        }

        public string ReplaceTokens(String input)
        {
            // replace the [pagenum] with the string representation of the current page number

            return input.Replace("[pagenum]", m_pageNumber.ToString());
        }

        public Brush PrintBrush
        {
            set
            {
                m_printBrush = value;
            }
            get
            {
                return m_printBrush;
            }
        }

        public Font PrintFont
        {
            set
            {
                m_printFont = value;
            }
            get
            {
                return m_printFont;
            }
        }
    }
}
