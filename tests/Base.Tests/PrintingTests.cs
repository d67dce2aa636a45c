using System;
using RENDALOR.Printing.Core;
using RENDALOR.Printing.Layout;
using RENDALOR.Printing.Printers;
using RENDALOR.Printing.Protocols;
using Xunit;

namespace Base.Tests
{
    public class PrintingTests
    {
        private const string Esc = "\x1B";
        private static readonly string NL = Environment.NewLine;

        private static string PrintKitchenDocket(IPrinterProtocol protocol)
        {
            var layout = new KitchenDocketLayout();
            layout.Elements.GetElement(PrintAttribute.ItemsQty).Style.Width = 3;

            var job = new PrintJob();
            job.AppendLine(PrintAttribute.SequenceNumber, "12");
            job.AppendLine(PrintAttribute.Clerk, "Bob");
            job.AppendLine(PrintAttribute.PriceLookupGroup, "MAINS");
            job.Append(PrintAttribute.ItemsQty, "2");
            job.AppendLine(PrintAttribute.ItemsDescription, "Chicken parmigiana, extra cheese");
            job.AppendLine(PrintAttribute.ModifiersDescription, "No onion");
            job.AppendLine(PrintAttribute.TraningMode, "TRAINING");
            job.Feed(2);
            job.Cut();

            return new TextPrinter(protocol, layout).Print(job);
        }

        private static string PrintReceipt(IPrinterProtocol protocol)
        {
            var job = new PrintJob();
            job.AppendLine(PrintAttribute.TransactionType, "TAX INVOICE");
            job.AppendLine(PrintAttribute.Clerk, "Bob");
            job.AppendLine(PrintAttribute.ItemsDescription, "1 Chicken parmigiana with chips and salad 24.50");
            job.Feed(1);
            job.Cut();

            return new TextPrinter(protocol, new ReceiptDocketLayout(), 40).Print(job);
        }

        [Fact]
        public void KitchenDocketIsRenderedWithStarAndZebraCodes()
        {
            // Double-width lines wrap at half of the 40 characters; the justified quantity is padded to its width.
            Assert.Equal(
                Esc + "@" +
                "\x0E" + "Sequence# 12" + "\x14" + "\r\n" +
                "Clerk: Bob\r\n" +
                Esc + "-\x01" + "MAINS" + Esc + "-\x00" + "\r\n" +
                "\x0E" + "2  " + "\x14" +
                "\x0E" + "Chicken parmigiana," + NL + "extra cheese" + "\x14" + "\r\n" +
                "No onion\r\n" +
                Esc + "E" + "TRAINING" + Esc + "F" + "\r\n" +
                Esc + "a\x02" +
                Esc + "d\x01" +
                "\r\n" + Esc + "@",
                PrintKitchenDocket(new StarProtocol()));

            Assert.Equal(
                "! U1 SETLP 3 1 1\r\n" +
                "! U1 SETSP 10\r\n" + "Sequence# 12" + "! U1 SETSP 0\r\n" + "\r\n" +
                "Clerk: Bob\r\n" +
                "MAINS\r\n" +
                "! U1 SETSP 10\r\n" + "2  " + "! U1 SETSP 0\r\n" +
                "! U1 SETSP 10\r\n" + "Chicken parmigiana," + NL + "extra cheese" + "! U1 SETSP 0\r\n" + "\r\n" +
                "No onion\r\n" +
                "! U1 SETBOLD 1\r\n" + "TRAINING" + "! U1 SETBOLD 0\r\n" + "\r\n" +
                "\r\n\r\n" +
                "\r\n" + "! U1 SETLP 3 1 1\r\n",
                PrintKitchenDocket(new ZebraCPCLProtocol()));

            // The Epson style reset and feed count are bytes, not digits.
            string epson = PrintKitchenDocket(new EpsonProtocol());
            Assert.Contains("TRAINING" + Esc + "!\x01", epson);
            Assert.Contains(Esc + "d\x02" + "\x1DV\x00", epson);
        }

        [Fact]
        public void ReceiptIsCentredAndWrappedWithStarAndZebraCodes()
        {
            string body =
                new string(' ', 14) + "TAX INVOICE" + new string(' ', 15) + "\r\n" +
                new string(' ', 18) + "Bob" + new string(' ', 19) + "\r\n" +
                "1 Chicken parmigiana with chips and" + NL + "salad 24.50" + "\r\n";

            Assert.Equal(Esc + "@" + body + Esc + "a\x01" + Esc + "d\x01" + "\r\n" + Esc + "@",
                PrintReceipt(new StarProtocol()));
            Assert.Equal("! U1 SETLP 3 1 1\r\n" + body + "\r\n" + "\r\n" + "! U1 SETLP 3 1 1\r\n",
                PrintReceipt(new ZebraCPCLProtocol()));
        }
    }
}
