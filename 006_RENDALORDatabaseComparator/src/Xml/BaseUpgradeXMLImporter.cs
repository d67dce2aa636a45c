using System;
using System.Xml;
using RENDALOR.Database.Comparator.Plugins;
using log4net;

namespace RENDALOR.Database.Comparator.Xml
{
    /// <summary>
    /// What the upgrade XML importers share.
    /// </summary>
    public abstract class BaseUpgradeXMLImporter
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(BaseUpgradeXMLImporter));

        /// <summary>
        /// Converts a condition node (attributes evaluator, comparison, value) to a Condition.
        /// </summary>
        /// <param name="node">the condition node.</param>
        /// <returns>the condition.</returns>
        protected Condition NodeToCondition(XmlNode node)
        {
            if (node == null)
            {
                throw new ArgumentNullException("node");
            }

            var condition = new Condition();
            string name;
            string value;
            foreach (XmlAttribute attr in node.Attributes)
            {
                name = attr.Name.ToLowerInvariant();
                value = attr.Value;

                if (name.Equals("evaluator"))
                {
                    condition.Evaluator = value;
                }
                else if (name.Equals("comparison"))
                {
                    condition.Comparison = ComparisonTypeStringConverter.ConvertFromString(value);
                }
                else if (name.Equals("value"))
                {
                    condition.Value = value;
                }
                else
                {
                    log.WarnFormat("Invalid attribute found: {0} with value {1}", name, value);
                }
            }

            return condition;
        }
    }
}
