using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Linq;
using System.Reflection;
using Workforce.LorlaTor.Core;
using Workforce.Views.Core.Printing;
using Workforce.Views.Presenters.EmployeeMessagesEditor;
using Xunit;

namespace Views.Tests
{
    public class PrintEngineTests
    {
        private static EmployeeMessage Message(string subject, int bodyLines)
        {
            var message = new EmployeeMessage { Subject = subject, MessageDate = new DateTime(2024, 3, 1, 9, 30, 0) };
            message.AddRecipient(new EmployeeMessageRecipient { Description = "Kitchen" });
            message.Body = string.Join("\r\n", Enumerable.Range(1, bodyLines).Select(i => "Line " + i));
            return message;
        }

        private static bool HasInk(Bitmap page, int top, int bottom)
        {
            for (int y = top; y < bottom; y++)
                for (int x = 0; x < page.Width; x += 2)
                    if (page.GetPixel(x, y).R < 128) return true;
            return false;
        }

        /// <summary>
        /// Prints the engine's document onto A4 pages drawn into bitmaps at 100 dpi, so that page
        /// units are hundredths of an inch as on paper. The machine has no printer, and Mono's
        /// PrintDocument.Print refuses to run without one, so the print run is driven here the way
        /// Print drives it: begin, then one page after another while the engine asks for more.
        /// </summary>
        private static List<Bitmap> PrintPages(PrintEngine engine)
        {
            var pages = new List<Bitmap>();
            var run = new PrintEventArgs();
            Invoke(engine, "OnBeginPrint", run);
            PrintPageEventArgs pageArgs;
            do
            {
                var page = new Bitmap(827, 1169);
                page.SetResolution(100, 100);
                pages.Add(page);
                Graphics graphics = Graphics.FromImage(page);
                graphics.Clear(Color.White);
                pageArgs = new PrintPageEventArgs(graphics, new Rectangle(50, 50, 727, 1069), new Rectangle(0, 0, 827, 1169), new PageSettings());
                Invoke(engine, "OnPrintPage", pageArgs);
                graphics.Dispose();
                Assert.True(pages.Count < 50);
            } while (pageArgs.HasMorePages);
            Invoke(engine, "OnEndPrint", run);
            return pages;
        }

        private static void Invoke(PrintEngine engine, string method, EventArgs args)
        {
            typeof(PrintEngine).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public, null, new[] { args.GetType() }, null)
                .Invoke(engine, new object[] { args });
        }

        [Fact]
        public void SmallDocumentFitsOnOnePageWithItsPageNumber()
        {
            var engine = new PrintEngine();
            engine.Header.AddHeader("Employee Messages");
            engine.AddPrintObject(new PrintableEmployeeMessage(Message("Roster change", 3)));
            engine.AddPrintObject(new PrintableEmployeeMessage(Message("Staff meeting", 2)));

            List<Bitmap> pages = PrintPages(engine);

            Assert.Single(pages);
            Assert.Equal("Page: 1", engine.ReplaceTokens("Page: [pagenum]"));
            Assert.True(HasInk(pages[0], 50, 80));        // header
            Assert.True(HasInk(pages[0], 100, 300));      // the messages
            Assert.False(HasInk(pages[0], 600, 1050));    // nothing more until the footer
            Assert.True(HasInk(pages[0], 1050, 1119));    // footer rule and page number
        }

        [Fact]
        public void MessagesThatDoNotFitGoOnFurtherPagesWhole()
        {
            var engine = new PrintEngine();
            // each message fills more than half of a page, so no two share one
            for (int i = 0; i < 3; i++)
            {
                engine.AddPrintObject(new PrintableEmployeeMessage(Message("Notice " + i, 40)));
            }

            List<Bitmap> pages = PrintPages(engine);

            Assert.Equal(3, pages.Count);
            Assert.All(pages, page => Assert.True(HasInk(page, 50, 100)));
            Assert.Equal("3", engine.ReplaceTokens("[pagenum]"));

            // a second run starts again from the first page
            Assert.Equal(3, PrintPages(engine).Count);
        }

        [Fact]
        public void ElementTallerThanAPageIsStillPrintedOnItsOwnPage()
        {
            var engine = new PrintEngine();
            engine.AddPrintObject(new PrintableEmployeeMessage(Message("Long", 300)));
            engine.AddPrintObject(new PrintableEmployeeMessage(Message("Short", 1)));

            Assert.Equal(2, PrintPages(engine).Count);
        }
    }
}
