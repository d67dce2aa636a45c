/*
 * Kinds of docket a layout can describe; each layout passes one to its base class.
 */
namespace RENDALOR.Printing.Layout
{
    public enum LayoutType
    {
        Kitchen,
        Table,
        Receipt
    }
}
