/*
 * Turns an XML string into tracking categories, each with its options. ReadXml finds the
 * TrackingCategories element under the root and passes each TrackingCategory child to
 * ReadTrackingCategory. That method hands its Options element to ReadTrackingCategoryOptions,
 * which reads each Option through ReadTrackingCategoryOption. Element names are matched
 * case-insensitively and unknown children are skipped. No state is shared, so each call builds
 * fresh objects.
 */
using System.Xml;
using Workforce.LorlaTor.Core;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Workforce.LorlaTor.Services.PayrollInterfaces.Xero
{
    /// <summary>
    /// Used to import information from Xero
    /// </summary>
    public static class XeroTrackingCategoryImporter
    {
        public static IEnumerable<TrackingCategory> ReadXml(string xml)
        {
            List<TrackingCategory> list = new List<TrackingCategory>();
            XmlDocument doc = new XmlDocument();
            // Malformed XML makes LoadXml throw, so no partial list is returned.
            doc.LoadXml(xml);

            // The path is relative, so only a direct child of the root named TrackingCategories is
            // found; without one, an empty list is returned.
            XmlNode trackingCategories = doc.DocumentElement.SelectSingleNode("TrackingCategories");
            if (trackingCategories != null)
            {
                foreach (XmlNode node in trackingCategories.ChildNodes)
                {
                    if (node.Name.ToUpperInvariant().Equals("TRACKINGCATEGORY"))
                        list.Add(ReadTrackingCategory(node));
                }
            }
            return list;
        }

        private static TrackingCategory ReadTrackingCategory(XmlNode node)
        {
            TrackingCategory t = new TrackingCategory();
            string nodeName = string.Empty;

            foreach (XmlNode x in node.ChildNodes)
            {
                // Uppercasing lets name, Name and NAME all match the same branch.
                nodeName = x.Name.ToUpperInvariant();
                if (nodeName.Equals("NAME"))
                {
                    t.Name = x.InnerText;
                }
                else if (nodeName.Equals("STATUS"))
                {
                    // Only the exact text ACTIVE sets Active; Active or ARCHIVED give false, as
                    // this comparison is case-sensitive, unlike the name matching.
                    t.Active = x.InnerText == "ACTIVE";
                }
                else if (nodeName.Equals("TRACKINGCATEGORYID"))
                {
                    // Text that is not a valid GUID throws here and ends the whole import.
                    t.Id = new Guid(x.InnerText);
                }
                else if (nodeName.Equals("OPTIONS"))
                {
                    // Each Options element appends, so several of them accumulate rather than
                    // replace.
                    t.TrackingCategoryOptions.AddRange(ReadTrackingCategoryOptions(x));
                }
            }
            return t;
        }

        private static IEnumerable<TrackingCategoryOption> ReadTrackingCategoryOptions(XmlNode node)
        {
            List<TrackingCategoryOption> list = new List<TrackingCategoryOption>();

            foreach (XmlNode x in node.ChildNodes)
            {
                if (x.Name.ToUpperInvariant().Equals("OPTION"))
                    list.Add(ReadTrackingCategoryOption(x));
            }

            return list;
        }

        private static TrackingCategoryOption ReadTrackingCategoryOption(XmlNode node)
        {
            TrackingCategoryOption t = new TrackingCategoryOption();
            string nodeName = string.Empty;

            foreach (XmlNode x in node.ChildNodes)
            {
                nodeName = x.Name.ToUpperInvariant();
                if (nodeName.Equals("TRACKINGOPTIONID"))
                {
                    // As with the category id, invalid GUID text throws.
                    t.Id = new Guid(x.InnerText);
                }
                else if (nodeName.Equals("NAME"))
                {
                    t.Name = x.InnerText;
                }
                else if (nodeName.Equals("STATUS"))
                {
                    t.Active = x.InnerText == "ACTIVE";
                }
            }
            return t;
        }
    }
}
