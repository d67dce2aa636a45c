/*
 * Parses an XML export of pay items and turns each earnings rate, deduction type, reimbursement
 * type and leave type into an ItemCode. ReadXml finds the PayItems element under the root and
 * passes each group element it recognises to that group's reader. The group reader passes each
 * item element to a single-item reader, which walks the item's child elements and sets fields.
 * Element names are compared after upper-casing, so case does not matter below PayItems, and
 * unknown elements are skipped at every level. The methods share no state: each call builds new
 * lists, and the result keeps document order, grouped as the groups appear.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Workforce.LorlaTor.Core;

namespace Workforce.LorlaTor.Services.PayrollInterfaces.Xero
{
    /// <summary>
    /// Imports Item Codes from Xero
    /// </summary>
    public static class XeroItemCodeImporter
    {
        /// <summary>
        /// Reads the supplied xml in a format suitable for Xero
        /// </summary>
        /// <param name="xml">Content to read</param>
        /// <returns>A collection of itemcodes</returns>
        public static IEnumerable<ItemCode> ReadXml(string xml)
        {
            List<ItemCode> itemCodes = new List<ItemCode>();

            // With XmlResolver null, the document does not fetch external entities or DTDs that
            // the input refers to, and malformed XML makes LoadXml throw.
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.LoadXml(xml);
            string nodeName = string.Empty;

            // This XPath lookup is case-sensitive and looks only at direct children of the root,
            // so a missing or differently cased PayItems element yields an empty list rather than
            // an error.
            XmlNode payItemsNode = doc.DocumentElement.SelectSingleNode("PayItems");
            if (payItemsNode != null)
            {
                foreach (XmlNode n in payItemsNode.ChildNodes)
                {
                    // Upper-casing with the invariant culture makes "earningsRates" and
                    // "EarningsRates" both match, whatever the machine's culture.
                    nodeName = n.Name.ToUpperInvariant();
                    if (nodeName.Equals("EARNINGSRATES"))
                        itemCodes.AddRange(ReadEarningsRates(n));
                    else if (nodeName.Equals("DEDUCTIONTYPES"))
                        itemCodes.AddRange(ReadDeductionTypes(n));
                    else if (nodeName.Equals("REIMBURSEMENTTYPES"))
                        itemCodes.AddRange(ReadReimbursementTypes(n));
                    else if (nodeName.Equals("LEAVETYPES"))
                        itemCodes.AddRange(ReadLeaveTypes(n));
                }
            }

            return itemCodes;
        }
        #region Earnings rates
        /// <summary>
        /// Each group reader like this one collects one ItemCode per matching child, in order, and
        /// an empty group gives an empty sequence.
        /// </summary>
        private static IEnumerable<ItemCode> ReadEarningsRates(XmlNode node)
        {
            List<ItemCode> itemCodes = new List<ItemCode>();

            string nodeName = string.Empty;

            foreach (XmlNode n in node.ChildNodes)
            {
                nodeName = n.Name.ToUpperInvariant();
                if (nodeName.Equals("EARNINGSRATE"))
                    itemCodes.Add(ReadEarningsRate(n));
            }

            return itemCodes;
        }
        /// <summary>
        /// Each child element sets at most one field, so if an element repeats, the last one wins,
        /// and missing elements leave the ItemCode's defaults in place.
        /// </summary>
        private static ItemCode ReadEarningsRate(XmlNode node)
        {
            ItemCode itemCode = new ItemCode();

            string nodeName = string.Empty;
            foreach (XmlNode n in node.ChildNodes)
            {
                nodeName = n.Name.ToUpperInvariant();
                // An ID whose text is not a valid GUID makes new Guid throw, which ends the whole
                // import.
                if (nodeName.Equals("EARNINGSRATEID"))
                    itemCode.Id = new Guid(n.InnerText);
                else if (nodeName.Equals("NAME"))
                    itemCode.Code = n.InnerText;
                else if (nodeName.Equals("EARNINGSTYPE"))
                {
                    // The text is upper-cased but not trimmed, so it must match exactly apart from
                    // case; e.g. "OvertimeEarnings" becomes OVERTIMEEARNINGS and maps to Overtime.
                    // Back pay and commission both map to Earnings, and any other value leaves
                    // CategoryId unset.
                    string et = n.InnerText.ToUpperInvariant();
                    if (et == "ALLOWANCE")
                        itemCode.CategoryId = (int)ItemCodeCategory.Allowance;

                    else if (et == "BACKPAY")
                        itemCode.CategoryId = (int)ItemCodeCategory.Earnings;

                    else if (et == "COMMISSION")
                        itemCode.CategoryId = (int)ItemCodeCategory.Earnings;

                    else if (et == "ORDINARYTIMEEARNINGS")
                        itemCode.CategoryId = (int)ItemCodeCategory.Ordinary;

                    else if (et == "OVERTIMEEARNINGS")
                        itemCode.CategoryId = (int)ItemCodeCategory.Overtime;
                }
                else if (nodeName.Equals("RATETYPE"))
                    continue;
                else if (nodeName.Equals("ACCOUNTCODE"))
                    continue;
                else if (nodeName.Equals("TYPEOFUNITS"))
                {
                    // Trimmed before comparing, so " Hours " counts. ExportToXero is only ever set
                    // to true here or by a Multiplier element, and is never set back to false.
                    string ut = n.InnerText.Trim().ToUpperInvariant();
                    if (ut == "HOURS")
                        itemCode.ExportToXero = true;
                }
                else if (nodeName.Equals("ISEXEMPTFROMTAX"))
                {
                    // Only the text "true" in any case gives IsAfterTax true, while "false", "1"
                    // or an empty element give false.
                    if (n.InnerText.ToUpperInvariant() == "TRUE")
                        itemCode.IsAfterTax = true;
                    else
                        itemCode.IsAfterTax = false;
                }
                else if (nodeName.Equals("ISEXEMPTFROMSUPER"))
                    continue;
                else if (nodeName.Equals("RATEPERUNIT"))
                    continue;
                else if (nodeName.Equals("MULTIPLIER"))
                {
                    // A Multiplier element sets ExportToXero just by being present, whatever its
                    // value.
                    itemCode.ExportToXero = true;
                }
                else if (nodeName.Equals("ACCRUELEAVE"))
                    continue;
                else if (nodeName.Equals("AMOUNT"))
                    continue;
                else if (nodeName.Equals("UPDATEDDATEUTC"))
                    continue;
            }

            return itemCode;
        } 
        #endregion

        #region Deduction types
        private static IEnumerable<ItemCode> ReadDeductionTypes(XmlNode node)
        {
            List<ItemCode> itemCodes = new List<ItemCode>();

            string nodeName = string.Empty;

            foreach (XmlNode n in node.ChildNodes)
            {
                nodeName = n.Name.ToUpperInvariant();
                if (nodeName.Equals("DEDUCTIONTYPE"))
                    itemCodes.Add(ReadDeductionType(n));
            }

            return itemCodes;
        }
        /// <summary>
        /// Deductions are marked IsDeduction and OtherDeduction before the children are read, so
        /// both hold even when no child matches.
        /// </summary>
        private static ItemCode ReadDeductionType(XmlNode node)
        {
            ItemCode itemCode = new ItemCode();
            itemCode.IsDeduction = true;
            itemCode.CategoryId = (int)ItemCodeCategory.OtherDeduction;

            string nodeName = string.Empty;

            foreach (XmlNode n in node.ChildNodes)
            {
                nodeName = n.Name.ToUpperInvariant();
                if (nodeName.Equals("DEDUCTIONTYPEID"))
                    itemCode.Id = new Guid(n.InnerText);

                else if (nodeName.Equals("NAME"))
                    itemCode.Code = n.InnerText;

                else if (nodeName.Equals("ACCOUNTCODE"))
                    continue;

                else if (nodeName.Equals("REDUCESTAX"))
                {
                    // The flag is inverted: a deduction that reduces tax is taken before tax. So
                    // "true" gives IsAfterTax false, and any other text, including empty, gives
                    // true.
                    if (n.InnerText.ToUpperInvariant() == "TRUE")
                        itemCode.IsAfterTax = false;
                    else
                        itemCode.IsAfterTax = true;
                }

                else if (nodeName.Equals("REDUCESSUPER"))
                    continue;

                else if (nodeName.Equals("UPDATEDDATEUTC"))
                    continue;
            }

            return itemCode;
        } 
        #endregion

        #region Reimbursement
        private static IEnumerable<ItemCode> ReadReimbursementTypes(XmlNode node)
        {
            List<ItemCode> itemCodes = new List<ItemCode>();

            string nodeName = string.Empty;

            foreach (XmlNode n in node.ChildNodes)
            {
                nodeName = n.Name.ToUpperInvariant();
                if (nodeName.Equals("REIMBURSEMENTTYPE"))
                    itemCodes.Add(ReadReimbursementType(n));
            }

            return itemCodes;
        }
        /// <summary>
        /// Reimbursements take only an ID and a name; CategoryId is fixed to Reimbursement before
        /// the loop, and the other listed elements are skipped.
        /// </summary>
        private static ItemCode ReadReimbursementType(XmlNode node)
        {
            ItemCode itemCode = new ItemCode();

            itemCode.CategoryId = (int)ItemCodeCategory.Reimbursement;

            string nodeName = string.Empty;

            foreach (XmlNode n in node.ChildNodes)
            {
                nodeName = n.Name.ToUpperInvariant();
                if (nodeName.Equals("REIMBURSEMENTTYPEID"))
                    itemCode.Id = new Guid(n.InnerText);

                else if (nodeName.Equals("NAME"))
                    itemCode.Code = n.InnerText;

                else if (nodeName.Equals("ACCOUNTCODE"))
                    continue;

                else if (nodeName.Equals("UPDATEDDATEUTC"))
                    continue;
            }

            return itemCode;
        }
        #endregion

        #region Leave Types
        private static IEnumerable<ItemCode> ReadLeaveTypes(XmlNode node)
        {
            List<ItemCode> itemCodes = new List<ItemCode>();

            string nodeName = string.Empty;

            foreach (XmlNode n in node.ChildNodes)
            {
                nodeName = n.Name.ToUpperInvariant();
                if (nodeName.Equals("LEAVETYPE"))
                    itemCodes.Add(ReadLeaveType(n));
            }

            return itemCodes;
        }
        private static ItemCode ReadLeaveType(XmlNode node)
        {
            ItemCode itemCode = new ItemCode();

            // Leave types are always categorised as Leave, and every field besides ID and name,
            // such as units or entitlement, is skipped.
            itemCode.CategoryId = (int)ItemCodeCategory.Leave;

            string nodeName = string.Empty;

            foreach (XmlNode n in node.ChildNodes)
            {
                nodeName = n.Name.ToUpperInvariant();
                if (nodeName.Equals("LEAVETYPEID"))
                    itemCode.Id = new Guid(n.InnerText);

                else if (nodeName.Equals("NAME"))
                    itemCode.Code = n.InnerText;

                else if (nodeName.Equals("TYPEOFUNITS"))
                    continue;

                else if (nodeName.Equals("ISPAIDLEAVE"))
                    continue;

                else if (nodeName.Equals("SHOWONPAYSLIP"))
                    continue;

                else if (nodeName.Equals("NORMALENTITLEMENT"))
                    continue;

                else if (nodeName.Equals("LEAVELOADINGRATE"))
                    continue;

                else if (nodeName.Equals("UPDATEDDATEUTC"))
                    continue;
            }

            return itemCode;
        }
        #endregion
    }
}
