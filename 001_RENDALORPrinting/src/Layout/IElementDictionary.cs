/*
 * Supplies style defaults for each print attribute in a layout, and DefineStyle writes them onto
 * an element. ReceiptElementDictionary answers each query from the attribute alone, and
 * TextPrinter later reads the resulting style when it emits text.
 */
using RENDALOR.Printing.Core;

namespace RENDALOR.Printing.Layout
{
    public interface IElementDictionary
    {
        bool RequiresWidth(PrintAttribute attribute);
        int DefaultWidth(PrintAttribute attribute);
        string DefaultSuffix(PrintAttribute attribute);
        string DefaultPrefix(PrintAttribute attribute);
        bool IsJustified(PrintAttribute attribute);
        TextAlignment DefaultAlignment(PrintAttribute attribute);
        bool DefaultBold(PrintAttribute attribute);
        bool IsDoubleHeight(PrintAttribute attribute);
        bool IsDoubleWidth(PrintAttribute attribute);
        bool IsUnderline(PrintAttribute attribute);
        void DefineStyle(PrintableElement element);
        bool IsAlternateColour(PrintAttribute attribute);
        
    }
}
