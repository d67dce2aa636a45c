namespace RENDALOR.Printing.Protocols
{
    public interface IPrinterProtocol
    {
        string Cut();
        string Feed(int numberOfLines);
        string Buzzer(string data);
        string BarCode(string barcode);
        string InitalisationCode { get; }
        string BoldOn { get; }
        string BoldOff { get; }
        string UnderlineOn { get; }
        string UnderlineOff { get; }
        string DoubleHeightOn { get; }
        string DoubleHeightOff { get; }
        string DoubleWidthOn { get;}
        string DoubleWidthOff { get; }
        string AlternateColourOn { get; }
        string AlternateColourOff { get; }
    }
}
