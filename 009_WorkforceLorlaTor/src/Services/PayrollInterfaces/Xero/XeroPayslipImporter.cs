/*
 * Parses a Xero payslip XML string into a flat list of PayImport entries and reports the payslip's
 * employee GUID through an out parameter. ReadXml loads the text, finds the Payslip element under
 * the root, and walks its children, comparing upper-cased names so element case does not matter.
 * Each recognised group of lines goes to its own Lines parser. That parser picks out the matching
 * line elements and hands each one to a Line parser, which copies IDs and numbers into one
 * PayImport. Entries are appended in the order the groups appear, and header fields such as names,
 * tax and net pay are read past.
 */
namespace Workforce.LorlaTor.Services.PayrollInterfaces.Xero
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Xml;
    using Workforce.LorlaTor.Core;

    /// <summary>
    /// Importer for reading in XML payslips from Xero.
    /// </summary>
    public static class XeroPayslipImporter
    {
        /// <summary>
        /// Reads the XML.
        /// </summary>
        /// <param name="xml">The XML.</param>
        /// <param name="employeeId">The employee's unique Id</param>
        /// <returns>A List of PayImports</returns>
        public static IEnumerable<PayImport> ReadXml(string xml, out Guid employeeId)
        {
            // Stays Guid.Empty when the root has no Payslip child or the payslip has no EmployeeID
            // element; in the first case the returned list is also empty.
            employeeId = Guid.Empty;
            List<PayImport> payImports = new List<PayImport>();

            XmlDocument doc = new XmlDocument();
            // With no resolver, LoadXml does not fetch external DTDs or entities that the document
            // refers to.
            doc.XmlResolver = null;
            // LoadXml throws XmlException on malformed text, and nothing here catches it.
            doc.LoadXml(xml);

            string nodeName = string.Empty;

            // This XPath name match is case-sensitive and looks only at direct children of the
            // root element, unlike the upper-cased comparisons below. With no match the method
            // skips straight to returning the empty list.
            XmlNode payslipNode = doc.DocumentElement.SelectSingleNode("Payslip");
            if (payslipNode != null)
            {
                foreach (XmlNode childNode in payslipNode.ChildNodes)
                {
                    // Upper-casing with the invariant culture makes every comparison below
                    // case-insensitive, so EarningsLines and EARNINGSLINES both match. Text and
                    // comment nodes carry names like #text and fall through every branch.
                    nodeName = childNode.Name.ToUpperInvariant();

                    if (nodeName == "EMPLOYEEID")
                    {
                        // The Guid constructor throws FormatException on text that is not a GUID,
                        // which aborts the whole read. If several EmployeeID elements appear, the
                        // last one wins.
                        employeeId = new Guid(childNode.InnerText);
                        continue;
                    }
                    else if (nodeName == "PAYSLIPID") { continue; }
                    else if (nodeName == "FIRSTNAME") { continue; }
                    else if (nodeName == "LASTNAME") { continue; }
                    else if (nodeName == "TAX") { continue; }
                    else if (nodeName == "NETPAY") { continue; }
                    else if (nodeName == "UPDATEDDATEUTC") { continue; }
                    else if (nodeName == "EARNINGSLINES" || nodeName == "LEAVEEARNINGSLINES" || nodeName == "TIMESHEETEARNINGSLINES")
                    {
                        // Ordinary, leave and timesheet earnings groups all go through the same
                        // parser, so their entries get the same field mapping.
                        payImports.AddRange(ParseEarningsLinesNode(childNode));
                    }
                    else if (nodeName == "DEDUCTIONLINES")
                    {
                        payImports.AddRange(ParseDeductionLinesNode(childNode));
                    }
                    else if (nodeName == "LEAVEACCRUALLINES")
                    {
                        payImports.AddRange(ParseLeaveAccrualLinesNode(childNode));
                    }
                    else if (nodeName == "REIMBURSEMENTLINES")
                    {
                        payImports.AddRange(ParseReimbursementLinesNode(childNode));
                    }
                    else if (nodeName == "SUPERANNUATIONLINES")
                    {
                        payImports.AddRange(ParseSuperannuationLinesNode(childNode));
                    }
                    else if (nodeName == "TAXLINES")
                    {
                        payImports.AddRange(ParseTaxLinesNode(childNode));
                    }
                }
            }
            // Entries keep document order: group by group, and line by line within each group.
            return payImports;
        }

        /// <summary>
        /// Accepts any of the three earnings line names under any of the three group elements, so a
        /// LeaveEarningsLine inside EarningsLines is still read. Every other child is ignored.
        /// </summary>
        private static IEnumerable<PayImport> ParseEarningsLinesNode(XmlNode node)
        {
            List<PayImport> payImports = new List<PayImport>();

            string nodeName = string.Empty;

            foreach(XmlNode n in node.ChildNodes)
            {
                nodeName = n.Name.ToUpperInvariant();
                if (nodeName == "EARNINGSLINE" || nodeName == "LEAVEEARNINGSLINE" || nodeName == "TIMESHEETEARNINGSLINE")
                {
                    payImports.Add(ParseEarningsLineNode(n));
                }
            }

            return payImports;
        }

        /// <summary>
        /// Maps EarningsRateID to ItemId, RatePerUnit to Amount and NumberOfUnits to Hours. A
        /// missing element leaves that property as the PayImport constructor set it.
        /// </summary>
        private static PayImport ParseEarningsLineNode(XmlNode node)
        {
            PayImport payImport = new PayImport();
            
            string nodeName = string.Empty;

            foreach (XmlNode n in node.ChildNodes)
            {
                nodeName = n.Name.ToUpperInvariant();

                if (nodeName == "EARNINGSRATEID")
                {
                    // Throws FormatException if the ID text is not a GUID, which ends the whole
                    // ReadXml call.
                    payImport.ItemId = new Guid(n.InnerText);
                }
                else if (nodeName == "RATEPERUNIT")
                {
                    // The invariant culture fixes the decimal point as '.', so "12.50" reads as
                    // 12.5 whatever the machine's regional settings are.
                    payImport.Amount = Convert.ToDecimal(n.InnerText, CultureInfo.InvariantCulture);
                }
                else if (nodeName == "NUMBEROFUNITS")
                {
                    // The unit count is stored as Hours, e.g. <NumberOfUnits>7.5</NumberOfUnits>
                    // gives Hours 7.5, with the rate held separately in Amount.
                    payImport.Hours = Convert.ToDecimal(n.InnerText, CultureInfo.InvariantCulture);
                }
            }

            return payImport;
        }

        private static IEnumerable<PayImport> ParseDeductionLinesNode(XmlNode node)
        {
            List<PayImport> payImports = new List<PayImport>();

            string nodeName = string.Empty;

            foreach (XmlNode n in node.ChildNodes)
            {
                nodeName = n.Name.ToUpperInvariant();
                if (nodeName == "DEDUCTIONLINE")
                {
                }
            }

            return payImports;
        }

        private static PayImport ParseDeductionLineNode(XmlNode node)
        {
            PayImport payImport = new PayImport();

            string nodeName = string.Empty;

            foreach (XmlNode n in node.ChildNodes)
            {
                nodeName = n.Name.ToUpperInvariant();

                if (nodeName == "DEDUCTIONTYPEID")
                {
                    payImport.ItemId = new Guid(n.InnerText);
                }
                else if (nodeName == "AMOUNT")
                {
                    payImport.Amount = Convert.ToDecimal(n.InnerText);
                }
                else if (nodeName == "NUMBEROFUNITS")
                {
                    payImport.Amount = Convert.ToDecimal(n.InnerText);
                }
                else if (nodeName == "PERCENTAGE")
                {
                    payImport.Hours = Convert.ToDecimal(n.InnerText);
                }
                else if (nodeName == "CALCULATIONTYPE") { }
            }

            return payImport;
        }

        private static IEnumerable<PayImport> ParseLeaveAccrualLinesNode(XmlNode node)
        {
            List<PayImport> payImports = new List<PayImport>();
            
            string nodeName = string.Empty;

            foreach (XmlNode n in node.ChildNodes)
            {
                nodeName = n.Name.ToUpperInvariant();
                if (nodeName == "LEAVEACCRUALLINE")
                {
                }
            }

            return payImports;
        }

        private static PayImport ParseLeaveAccrualLineNode(XmlNode node)
        {
            PayImport payImport = new PayImport();

            string nodeName = string.Empty;

            foreach (XmlNode n in node.ChildNodes)
            {
                nodeName = n.Name.ToUpperInvariant();

                if (nodeName == "LEAVETYPEID")
                {
                    payImport.ItemId = new Guid(n.InnerText);
                }
                else if (nodeName == "NUMBEROFUNITS")
                {
                    payImport.Amount = Convert.ToDecimal(n.InnerText);
                }
                else if (nodeName == "AUTOCALCULATE") 
                {
                }
            }

            return payImport;
        }
        /// <summary>
        /// Only children named ReimbursementLine are parsed, one PayImport each; anything else
        /// under the group is skipped.
        /// </summary>
        private static IEnumerable<PayImport> ParseReimbursementLinesNode(XmlNode node)
        {
            List<PayImport> payImports = new List<PayImport>();
            
            string nodeName = string.Empty;

            foreach (XmlNode n in node.ChildNodes)
            {
                nodeName = n.Name.ToUpperInvariant();
                if (nodeName == "REIMBURSEMENTLINE")
                {
                    payImports.Add(ParseReimbursementLineNode(n));
                }
            }

            return payImports;
        }

        /// <summary>
        /// Maps ReimbursementTypeID to ItemId and Amount to Amount. Hours is never set here, and
        /// Description and ExpenseAccount are read past.
        /// </summary>
        private static PayImport ParseReimbursementLineNode(XmlNode node)
        {
            PayImport payImport = new PayImport();

            string nodeName = string.Empty;

            foreach (XmlNode n in node.ChildNodes)
            {
                nodeName = n.Name.ToUpperInvariant();

                if (nodeName == "REIMBURSEMENTTYPEID")
                {
                    // A non-GUID type ID throws FormatException and ends the whole import.
                    payImport.ItemId = new Guid(n.InnerText);
                }
                else if (nodeName == "DESCRIPTION") { continue; }
                else if (nodeName == "EXPENSEACCOUNT") { continue; }
                else if (nodeName == "AMOUNT")
                {
                    // The invariant culture keeps '.' as the decimal point regardless of the
                    // server's regional settings.
                    payImport.Amount = Convert.ToDecimal(n.InnerText, CultureInfo.InvariantCulture);
                }
            }

            return payImport;
        }

        private static IEnumerable<PayImport> ParseSuperannuationLinesNode(XmlNode node)
        {
            List<PayImport> payImports = new List<PayImport>();
            
            string nodeName = string.Empty;

            foreach (XmlNode n in node.ChildNodes)
            {
                nodeName = n.Name.ToUpperInvariant();
                if (nodeName == "SUPERANNUATIONLINE")
                {
                }
            }

            return payImports;
        }

        private static PayImport ParseSuperannuationLineNode(XmlNode node)
        {
            PayImport payImport = new PayImport();

            string nodeName = string.Empty;

            foreach (XmlNode n in node.ChildNodes)
            {
                nodeName = n.Name.ToUpperInvariant();

                if (nodeName == "SUPERMEMBERSHIPID") { }
                else if (nodeName == "CONTRIBUTIONTYPE") { continue; }
                else if (nodeName == "CALCULATIONTYPE") { continue; }
                else if (nodeName == "MINIMUMMONTHLYEARNINGS") { continue; }
                else if (nodeName == "EXPENSEACCOUNTCODE") { continue; }
                else if (nodeName == "LIABILITYACCOUNTCODE") { continue; }
                else if (nodeName == "PAYMENTDATEFORTHISPERIOD") { continue; }
                else if (nodeName == "PERCENTAGE") { continue; }
                else if (nodeName == "AMOUNT") { }
            }

            return payImport;
        }

        private static IEnumerable<PayImport> ParseTaxLinesNode(XmlNode node)
        {
            List<PayImport> payImports = new List<PayImport>();
            
            string nodeName = string.Empty;

            foreach (XmlNode n in node.ChildNodes)
            {
                nodeName = n.Name.ToUpperInvariant();
                if (nodeName == "TAXLINE")
                {
                }
            }

            return payImports;
        }

        private static PayImport ParseTaxLineNode(XmlNode node)
        {
            PayImport payImport = new PayImport();

            string nodeName = string.Empty;

            foreach (XmlNode n in node.ChildNodes)
            {
                nodeName = n.Name.ToUpperInvariant();

                if (nodeName == "DESCRIPTION") { }
                else if (nodeName == "AMOUNT")
                {
                    payImport.Amount = Convert.ToDecimal(n.InnerText);
                }
                else if (nodeName == "LIABILITYACCOUNT") { }
            }

            return payImport;
        }
    }
}
