/*
 * Horizontal placement choices that an element's style can request for its text.
 */
namespace RENDALOR.Printing.Core
{
    public enum TextAlignment
    {
        Left,
        Center,
        Right
    }
}
