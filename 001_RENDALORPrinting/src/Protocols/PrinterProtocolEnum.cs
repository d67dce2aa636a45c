/*
 * Names the printer command sets; None is the enum's default value.
 */
namespace RENDALOR.Printing.Protocols
{
    public enum PrinterProtocolEnum
    {
        None,
        Star,
        ESCPOS,
        OPOS,
        ZebraCPCL
    }
}
