/*
 * Builds the element tree for a receipt docket. Each top-level entry either maps straight to a
 * print attribute or is a named group whose children carry the attributes. The base class receives
 * a ReceiptElementDictionary and LayoutType.Receipt. TextPrinter later looks up elements by
 * attribute to find their style, so the attributes added here decide which job items get styling.
 */
using System;
using RENDALOR.Printing.Core;

namespace RENDALOR.Printing.Layout
{
    public class ReceiptDocketLayout : DocketLayout
    {
        public ReceiptDocketLayout()
            : base(new ReceiptElementDictionary(), LayoutType.Receipt)
        {
        }

        /// <summary>
        /// Elements are added in the order they appear. The AddElement overload that takes only a
        /// name returns the group, so its children can be added under it.
        /// </summary>
        protected override void Setup()
        {
            // OrderDescription and OrderNumber are the only attributes to which the receipt
            // dictionary gives a nonzero default width, 14 and 4.
            var orderNumber = Elements.AddElement("AUTO ORDER NUMBER");
            orderNumber.Elements.AddElement(PrintAttribute.OrderDescription, "Description");
            orderNumber.Elements.AddElement(PrintAttribute.OrderNumber, "Number");

            Elements.AddElement(PrintAttribute.TransactionType, "TRANSACTION TYPE");

            var companyDetails = Elements.AddElement("COMPANY");
            companyDetails.Elements.AddElement(PrintAttribute.Abn, "ABN");
            companyDetails.Elements.AddElement(PrintAttribute.Acn, "ACN");
            companyDetails.Elements.AddElement(PrintAttribute.CustomDocket1, "Docket Line 1");
            companyDetails.Elements.AddElement(PrintAttribute.CustomDocket2, "Docket Line 2");
            companyDetails.Elements.AddElement(PrintAttribute.CustomDocket3, "Docket Line 3");
            companyDetails.Elements.AddElement(PrintAttribute.CustomDocket4, "Docket Line 4");

            Elements.AddElement(PrintAttribute.Clerk, "CLERK");
            Elements.AddElement(PrintAttribute.DateTime, "DATETIME");
            Elements.AddElement(PrintAttribute.TableNumber, "TABLENO");

            Elements.AddElement(PrintAttribute.ItemsDescription, "ITEM DESCRIPTION");
            Elements.AddElement(PrintAttribute.TenderDescription, "TENDER DESCRIPTION");

            var memberDetails = Elements.AddElement("MEMBER");
            memberDetails.Elements.AddElement(PrintAttribute.MemberName, "Name");

            var footer = Elements.AddElement("FOOTER");
            // These child labels repeat those under COMPANY, but the attributes differ, so lookups
            // by attribute stay distinct.
            footer.Elements.AddElement(PrintAttribute.CustomFooter1, "Docket Line 1");
            footer.Elements.AddElement(PrintAttribute.CustomFooter2, "Docket Line 2");
            footer.Elements.AddElement(PrintAttribute.CustomFooter3, "Docket Line 3");
            footer.Elements.AddElement(PrintAttribute.CustomFooter4, "Docket Line 4");
            footer.Elements.AddElement(PrintAttribute.ReceiptCopy, "RECEIPT COPY");
            footer.Elements.AddElement(PrintAttribute.Rounding, "ROUNDING");
            footer.Elements.AddElement(PrintAttribute.DocketNumber, "RECEIPT NUMBER");

            var memberSignatureArea = Elements.AddElement("MEMBER SIGNATURE");
            memberSignatureArea.Elements.AddElement(PrintAttribute.MemberSignatureHeader, "Signature Header");
            memberSignatureArea.Elements.AddElement(PrintAttribute.MemberSignatureBalance, "Member Points Balance");
            memberSignatureArea.Elements.AddElement(PrintAttribute.MemberSignatureRedemmed, "Member Points Redeemed");

            // The tax footers sit at the top level, after the signature group, and not inside
            // FOOTER.
            Elements.AddElement(PrintAttribute.TaxFooter1, "TAX FOOTER 1");
            Elements.AddElement(PrintAttribute.TaxFooter2, "TAX FOOTER 2");

        }
    }
}
