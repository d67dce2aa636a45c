/*
 * Gives receipt elements their default style. Nearly every query returns a fixed off value, while
 * alignment and width depend on the attribute. DefineStyle pulls each answer into the element and
 * its Style, then recurses into the child elements, so one call styles a whole group tree.
 */
using System;
using RENDALOR.Printing.Core;

namespace RENDALOR.Printing.Layout
{
    public class ReceiptElementDictionary : IElementDictionary
    {
        #region IElementDictionary Members

        /// <summary>
        /// Overwrites every field it sets, so any earlier values on the element are replaced. The
        /// recursion depth follows the nesting of the element tree.
        /// </summary>
        public void DefineStyle(PrintableElement element)
        {
            element.IsJustified = IsJustified(element.Attribute);
            element.Style.IsDoubleHeight = IsDoubleHeight(element.Attribute);
            element.Style.IsDoubleWidth = IsDoubleWidth(element.Attribute);
            element.Style.IsUnderline = IsUnderline(element.Attribute);
            element.Style.Prefix = DefaultPrefix(element.Attribute);
            element.Style.Suffix = DefaultSuffix(element.Attribute);
            element.RequiresWidth = RequiresWidth(element.Attribute);
            element.Style.TextAlignment = DefaultAlignment(element.Attribute);
            element.Style.IsBold = DefaultBold(element.Attribute);
            element.Style.UseAlternateColour = IsAlternateColour(element.Attribute);

            // Each child is styled from its own attribute and inherits nothing from its parent
            // group.
            foreach (var item in element.Elements)
            {
                DefineStyle(item);
            }
            
        }

        /// <summary>
        /// Every boolean style query in this class returns false, so no receipt element switches on
        /// bold, underline, double size or alternate colour codes.
        /// </summary>
        public bool IsAlternateColour(PrintAttribute attribute)
        {
            return false;
        }

        public bool IsUnderline(PrintAttribute attribute)
        {
            return false;
        }

        public bool IsDoubleHeight(PrintAttribute attribute)
        {
            return false;
        }

        public bool IsDoubleWidth(PrintAttribute attribute)
        {
            return false;
        }

        /// <summary>
        /// True only for OrderDescription and OrderNumber, because every other attribute falls
        /// through to the zero default width.
        /// </summary>
        public bool RequiresWidth(PrintAttribute attribute)
        {
            return DefaultWidth(attribute) != 0;
        }

        /// <summary>
        /// OrderDescription gets 14, OrderNumber 4 and any unlisted attribute 0, which
        /// RequiresWidth reads as no fixed width. DefineStyle uses this value only through
        /// RequiresWidth and does not assign Style.Width.
        /// </summary>
        public int DefaultWidth(PrintAttribute attribute)
        {
            switch (attribute)
            {
                case PrintAttribute.OrderDescription:
                    return 14;
                case PrintAttribute.OrderNumber:
                    return 4;
                default:
                    return 0;
            }
        }

        public string DefaultSuffix(PrintAttribute attribute)
        {
            return string.Empty;
        }

        public string DefaultPrefix(PrintAttribute attribute)
        {
            return string.Empty;
        }

        public bool IsJustified(PrintAttribute attribute)
        {
            return false;
        }

        /// <summary>
        /// Both centred groups give the same result. ItemsQty is the only right-aligned attribute,
        /// and everything else is left-aligned, including OrderNumber and the item and tender
        /// descriptions.
        /// </summary>
        public TextAlignment DefaultAlignment(PrintAttribute attribute)
        {
            switch (attribute)
            {
                case PrintAttribute.DateTime:
                case PrintAttribute.Clerk:
                case PrintAttribute.TableNumber:
                case PrintAttribute.MemberName:
                    return TextAlignment.Center;
                case PrintAttribute.Abn:
                case PrintAttribute.Acn:
                case PrintAttribute.CustomDocket1:
                case PrintAttribute.CustomDocket2:
                case PrintAttribute.CustomDocket3:
                case PrintAttribute.CustomDocket4:
                case PrintAttribute.CustomFooter1:
                case PrintAttribute.CustomFooter2:
                case PrintAttribute.CustomFooter3:
                case PrintAttribute.CustomFooter4:
                case PrintAttribute.DocketNumber:
                case PrintAttribute.AccountName:
                case PrintAttribute.TransactionType:
                    return TextAlignment.Center;
                case PrintAttribute.ItemsQty:
                    return TextAlignment.Right;
                default:
                    return TextAlignment.Left;
            }
        }

        public bool DefaultBold(PrintAttribute attribute)
        {
            return false;
        }
        #endregion


    }
}
