/*
 * Builds a PluginList from an XML installation package, creating each plugin object by reflection
 * from a type name given in the file. DoImport takes the first InstallationPackage element and
 * adds the plugins of every plugins child. NodeToPlugins collects one result per plugin element.
 * NodeToPlugin creates the named type, calls Init, and then applies the element's attributes and
 * its mapping, condition and option children. Names are matched after lower-casing, and unknown
 * values are mostly logged or replaced by a fallback. A type that cannot be created, however,
 * aborts the import.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using RENDALOR.Database.Comparator.Plugins;
using log4net;

namespace RENDALOR.Database.Comparator.Xml
{
    /// <summary>
    /// Imports a Xml document to a Plugin list.
    /// </summary>
    public class PluginXMLImporter : BaseUpgradeXMLImporter
    {
        /// <summary>
        /// One static logger serves every instance; it records warnings for unexpected input and
        /// the error raised when a plugin cannot be created.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(typeof(PluginXMLImporter));

        /// <summary>
        /// Performs the conversion from Xml document to Plugin list.
        /// </summary>
        /// <param name="fileName">The xml document to import from.</param>
        /// <returns>a plugin list</returns>
        public PluginList DoImport(string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                throw new ArgumentNullException("fileName");
            }

            var plugins = new PluginList();

            var xmlDoc = new XmlDocument();
            // Clearing the resolver keeps Load from fetching external DTDs or entities named in
            // the file.
            xmlDoc.XmlResolver = null;
            xmlDoc.Load(fileName);

            // Only the first InstallationPackage element is read; other elements with that name
            // are ignored.
            var xmlNodes = xmlDoc.GetElementsByTagName("InstallationPackage")[0];
            string name;

            foreach (XmlNode node in xmlNodes.ChildNodes)
            {
                name = node.Name.ToLowerInvariant();
                if (name.Equals("plugins"))
                {
                    // Several plugins children are allowed, and their results are appended to one
                    // list in document order.
                    plugins.AddRange(NodeToPlugins(node));
                }
                else if (!name.Equals("#comment"))
                {
                    log.WarnFormat("Invalid node found: {0}", name);
                }
            }

            return plugins;
        }

        /// <summary>
        /// Converts an Xml node to list of plugins.
        /// </summary>
        /// <param name="node">the plugins node</param>
        /// <returns>the list of plugins</returns>
        private IEnumerable<SkeletonDbPlugin> NodeToPlugins(XmlNode node)
        {
            if (node == null)
            {
                throw new ArgumentNullException("node");
            }

            var plugins = new List<SkeletonDbPlugin>();
            string name;
            foreach (XmlNode node1 in node.ChildNodes)
            {
                name = node1.Name.ToLowerInvariant();
                if (name.Equals("plugin"))
                {
                    // NodeToPlugin returns null for a plugin element without a name attribute, and
                    // that null is added to the list like any plugin.
                    plugins.Add(NodeToPlugin(node1));
                }
                else if (!name.Equals("#comment"))
                {
                    log.WarnFormat("Invalid node found: {0}", name);
                }
            }

            return plugins;
        }

        /// <summary>
        /// Converts a Xml node to a plugin.
        /// </summary>
        /// <param name="node">the Plugin node</param>
        /// <returns>A plugin</returns>
        private SkeletonDbPlugin NodeToPlugin(XmlNode node)
        {
            if (node == null)
            {
                throw new ArgumentNullException("node");
            }

            SkeletonDbPlugin plugin = null;
            // The name attribute holds the type name passed to Type.GetType; without it no plugin
            // is created, attributes and children are not read, and null is returned.
            var nameNode = node.Attributes.GetNamedItem("name");

            if (nameNode != null)
            {
                string fullName = nameNode.Value;

                try
                {
                    // Type.GetType needs an assembly-qualified name unless the type is in the
                    // calling assembly or mscorlib. An unresolved name yields null, which makes
                    // CreateInstance throw. A type with no public parameterless constructor also
                    // throws, and one that is not a SkeletonDbPlugin fails the cast.
                    var pluginType = Type.GetType(fullName);
                    plugin = (SkeletonDbPlugin)Activator.CreateInstance(pluginType);
                    // Init runs on the fresh instance before any attribute or child from the XML
                    // is applied, so it cannot see those settings.
                    plugin.Init();
                }
                catch (Exception ex)
                {
                    log.Error(string.Format("Error Creating Plugin: {0}", fullName), ex);
                    // The failure is logged with the type name and rethrown with its original
                    // stack, ending the whole DoImport.
                    throw;
                }
            }

            if (plugin != null)
            {
                string name;
                string value;
                foreach (XmlAttribute attr in node.Attributes)
                {
                    name = attr.Name.ToLowerInvariant();
                    value = attr.Value;

                    if (name.Equals("executionpoint"))
                    {
                        plugin.ExecutionPoint = StringToExecutionPoint(value);
                    }
                    else if (name.Equals("alias"))
                    {
                        plugin.Alias = value;
                    }
                    else if (name.Equals("isexecutionrecorded"))
                    {
                        // TryParse accepts true or false in any case. On other text the plugin
                        // keeps its existing IsExecutionRecorded value, because the parsed result
                        // is not assigned.
                        bool isRecorded = true;
                        if (bool.TryParse(value, out isRecorded))
                        {
                            plugin.IsExecutionRecorded = isRecorded;
                        }
                    }
                    else if (!name.Equals("name"))
                    {
                        log.WarnFormat("Invalid attribute found: {0} with value {1}", name, value);
                    }
                }

                string nodeName;
                foreach (XmlNode node1 in node.ChildNodes)
                {
                    nodeName = node1.Name.ToLowerInvariant();

                    if (nodeName.Equals("mapping"))
                    {
                        NodeToMapping(node1, ref plugin);
                    }
                    else if (nodeName.Equals("condition"))
                    {
                        // Each condition element adds one entry to Conditions, in document order.
                        plugin.Conditions.Add(NodeToCondition(node1));
                    }
                    else if (nodeName.Equals("option"))
                    {
                        NodeToOption(node1, ref plugin);
                    }
                    else
                    {
                        // Comments are not exempted in this loop, so a comment child logs a
                        // warning just like an unknown element.
                        log.WarnFormat("Invalid node found: {0}", nodeName);
                    }
                }
            }

            return plugin;
        }

        /// <summary>
        /// Converts a Xml node to an option.
        /// </summary>
        /// <param name="node">the node that holds the option.</param>
        /// <param name="plugin">the plugin the option belongs to.</param>
        private void NodeToOption(XmlNode node, ref SkeletonDbPlugin plugin)
        {
            if (plugin == null)
            {
                throw new ArgumentNullException("plugin");
            }

            if (node == null)
            {
                throw new ArgumentNullException("node");
            }

            var name = string.Empty;
            var value = string.Empty;

            string attrName;
            string attrValue;
            // Attributes other than name and value are ignored here without any warning.
            foreach (XmlAttribute attr in node.Attributes)
            {
                attrName = attr.Name.ToLowerInvariant();
                attrValue = attr.Value;

                if (attrName.Equals("name"))
                {
                    name = attrValue;
                }
                else if (attrName.Equals("value"))
                {
                    value = attrValue;
                }
            }

            // An option is added only when both name and value are non-empty. Otherwise the
            // element is dropped silently; for example, value="" adds nothing.
            if (!string.IsNullOrEmpty(name) && !string.IsNullOrEmpty(value))
            {
                log.DebugFormat("Setting option name:{0}={1}", name, value);
                plugin.Options.Add(name, value);
            }
        }

        /// <summary>
        /// Converts a Xml node to a value mapping.
        /// </summary>
        /// <param name="node">The xml node that holds the mapping.</param>
        /// <param name="plugin">the plugin where to map the key/value to.</param>
        private void NodeToMapping(XmlNode node, ref SkeletonDbPlugin plugin)
        {
            if (plugin == null)
            {
                throw new ArgumentNullException("plugin");
            }

            if (node == null)
            {
                throw new ArgumentNullException("node");
            }

            var key = string.Empty;
            var value = string.Empty;

            string name;
            string attrValue;
            foreach (XmlAttribute attr in node.Attributes)
            {
                name = attr.Name.ToLowerInvariant();
                attrValue = attr.Value;

                if (name.Equals("key"))
                {
                    key = attrValue;
                }
                else if (name.Equals("value"))
                {
                    value = attrValue;
                }
                else
                {
                    // Unlike options, a mapping reports unexpected attributes as warnings.
                    log.WarnFormat("Invalid attribute found: {0} with value {1}", name, attrValue);
                }
            }

            // As with options, a mapping whose key or value is missing or empty is dropped without
            // a warning.
            if (!string.IsNullOrEmpty(key) && !string.IsNullOrEmpty(value))
            {
                plugin.Mappings.Add(key, value);
            }
        }

        /// <summary>
        /// Converts a string to an execution point object.
        /// </summary>
        /// <param name="executionPoint">the string to convert.</param>
        /// <returns>a matching ExecutionPoint</returns>
        private ExecutionPoint StringToExecutionPoint(string executionPoint)
        {
            // Matching ignores case, so "BeforeAndAfter" becomes beforeandafter and maps to
            // ExecutionPoint.BeforeAndAfter.
            var lowerExecutionPoint = executionPoint.ToLowerInvariant();

            if (lowerExecutionPoint.Equals("before"))
            {
                return ExecutionPoint.Before;
            }
            else if (lowerExecutionPoint.Equals("beforeandafter"))
            {
                return ExecutionPoint.BeforeAndAfter;
            }
            else if (lowerExecutionPoint.Equals("after"))
            {
                return ExecutionPoint.After;
            }
            else if (lowerExecutionPoint.Equals("aftermarkedfordeath"))
            {
                return ExecutionPoint.AfterMarkedForDeath;
            }
            else
            {
                log.WarnFormat("Unknown execution point discovered: {0}", executionPoint);
                // Unknown text is logged and falls back to After, so a misspelt execution point
                // still yields a usable plugin.
                return ExecutionPoint.After;
            }
        }
    }
}
