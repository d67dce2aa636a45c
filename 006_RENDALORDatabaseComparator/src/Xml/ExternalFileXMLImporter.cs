/*
 * Reads an XML description of external SQL files into an ExternalFiles object. DoImport loads the
 * document, takes the first ExternalFiles element and turns each filelist child into an
 * SQLFileList through NodeToFileList. That method sets the list's file type and base directory
 * from its attributes, then fills one SQLFile per file child through NodeToSQLFile. Element and
 * attribute names are lower-cased before matching, so their case does not matter. Names that are
 * not recognised are logged as warnings and skipped rather than rejected.
 */
using System;
using System.Xml;
using RENDALOR.Database.Comparator.Core;
using RENDALOR.Database.Comparator.Plugins;
using log4net;

namespace RENDALOR.Database.Comparator.Xml
{
    /// <summary>
    /// Imports an Xml document to an ExternalFile collection.
    /// </summary>
    public class ExternalFileXMLImporter : BaseUpgradeXMLImporter
    {
        /// <summary>
        /// One static logger serves every instance; it traces each value read at debug level and
        /// reports unexpected nodes and attributes as warnings.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(typeof(ExternalFileXMLImporter));

        /// <summary>
        /// Performs the conversion from Xml document to collection object.
        /// </summary>
        /// <param name="fileName">the xml document to import from.</param>
        /// <returns>the imported external files collection.</returns>
        public ExternalFiles DoImport(string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                throw new ArgumentException("fileName must be specified", "fileName");
            }

            var xmlDoc = new XmlDocument();
            // Clearing the resolver stops Load from fetching any external DTD or entity the file
            // refers to, so the document is built from fileName alone.
            xmlDoc.XmlResolver = null;
            xmlDoc.Load(fileName);

            var files = new ExternalFiles();

            // Only the first ExternalFiles element is read, wherever it sits in the document; any
            // later ones are ignored.
            var xmlNodes = xmlDoc.GetElementsByTagName("ExternalFiles")[0];

            foreach (XmlNode node in xmlNodes.ChildNodes)
            {
                var name = node.Name.ToLowerInvariant();
                if (name.Equals("filelist"))
                {
                    files.AddList(NodeToFileList(node));
                }
                else
                {
                    // Any other child, comment nodes included, is skipped with a warning rather
                    // than failing the import.
                    log.WarnFormat("Invalid node found: {0}", name);
                }
            }

            return files;
        }

        /// <summary>
        /// Converts an Xml node to a SQL file collection.
        /// </summary>
        /// <param name="node">the filelist node from XML document.</param>
        /// <returns>the ExternalFiles object.</returns>
        private SQLFileList NodeToFileList(XmlNode node)
        {
            if (node == null)
            {
                throw new ArgumentNullException("node");
            }

            var fileList = new SQLFileList();
            string name;
            string value;
            // These attributes set list-wide settings before any file is read; if the type
            // attribute is absent, FileType keeps whatever value SQLFileList starts with.
            foreach (XmlAttribute attr in node.Attributes)
            {
                name = attr.Name.ToLowerInvariant();
                value = attr.Value;

                if (name.Equals("type"))
                {
                    log.DebugFormat("type={0}", value);
                    fileList.FileType = DetermineType(value);
                }
                else if (name.Equals("basedir"))
                {
                    log.DebugFormat("basedir={0}", value);
                    fileList.BaseDirectory = value;
                }
                else
                {
                    log.WarnFormat("Invalid attribute found: {0} with value {1}", name, value);
                }
            }

            string nodeName;
            string nodeValue;
            foreach (XmlNode node1 in node.ChildNodes)
            {
                nodeName = node1.Name.ToLowerInvariant();
                nodeValue = node1.Value;

                if (nodeName.Equals("file"))
                {
                    // The object returned by AddFile is passed on and filled in place, so its
                    // fields come only from this file element.
                    var file = fileList.AddFile();
                    NodeToSQLFile(node1, ref file);
                }
                else if (!nodeName.Equals("#comment"))
                {
                    log.WarnFormat("Invalid node found: {0} with value {1}", nodeName, nodeValue);
                }
            }

            return fileList;
        }

        /// <summary>
        /// Converts an Xml node to a SQLFile object.
        /// </summary>
        /// <param name="node">the file node from the XML document.</param>
        /// <param name="file">the SQLFile object.</param>
        private void NodeToSQLFile(XmlNode node, ref SQLFile file)
        {
            if (node == null)
            {
                throw new ArgumentNullException("node");
            }

            if (file == null)
            {
                throw new ArgumentNullException("file");
            }

            string name;
            string value;
            foreach (XmlAttribute attr in node.Attributes)
            {
                name = attr.Name.ToLowerInvariant();
                value = attr.Value;

                if (name.Equals("name"))
                {
                    log.DebugFormat("file={0}", value);
                    file.Name = value;
                }
                else if (name.Equals("neverdrop", StringComparison.InvariantCultureIgnoreCase))
                {
                    file.NeverDrop = true;
                }
                else
                {
                    log.WarnFormat("Invalid attribute found: {0} with value {1}", name, value);
                }
            }

            string nodeName;
            string nodeValue;
            foreach (XmlNode node1 in node.ChildNodes)
            {
                nodeName = node1.Name.ToLowerInvariant();
                // InnerText gathers all text below the child, so any markup nested inside version,
                // author or purpose is flattened into one string.
                nodeValue = node1.InnerText;

                if (nodeName.Equals("version"))
                {
                    log.DebugFormat("version={0}", nodeValue);
                    file.Version = nodeValue;
                }
                else if (nodeName.Equals("date"))
                {
                    // DateTime.Parse uses the current culture, so a numeric day and month may be
                    // read in a different order depending on locale. Unparseable text throws a
                    // FormatException that ends the whole DoImport.
                    file.Date = DateTime.Parse(nodeValue);
                }
                else if (nodeName.Equals("author"))
                {
                    log.DebugFormat("author={0}", nodeValue);
                    file.Author = nodeValue;
                }
                else if (nodeName.Equals("purpose"))
                {
                    log.DebugFormat("purpose={0}", nodeValue);
                    file.Purpose = nodeValue;
                }
                else if (!nodeName.Equals("#comment"))
                {
                    log.WarnFormat("Invalid node found: {0} with value {1}", nodeName, nodeValue);
                }
            }
        }

        /// <summary>
        /// Determines the type of file to process based on string.
        /// </summary>
        /// <param name="type">the string to determine type from.</param>
        /// <returns>the type of sql file token is.</returns>
        private SQLFileType DetermineType(string type)
        {
            // Matching ignores case, so "StoredProcs" and "STOREDPROCS" both give StoredProcedure.
            string lowerType = type.ToLowerInvariant();
            if (lowerType.Equals("storedprocs"))
            {
                return SQLFileType.StoredProcedure;
            }
            else if (lowerType.Equals("triggers"))
            {
                return SQLFileType.Trigger;
            }
            else if (lowerType.Equals("views"))
            {
                return SQLFileType.View;
            }
            else if (lowerType.Equals("tables"))
            {
                return SQLFileType.Table;
            }
            else if (lowerType.Equals("misc"))
            {
                return SQLFileType.Misc;
            }
            else if (lowerType.Equals("functions"))
            {
                return SQLFileType.Function;
            }
            else if (lowerType.Equals("user_defined_types"))
            {
                return SQLFileType.UserDefinedType;
            }
            else
            {
                // An unknown type does not stop the import: it is logged and the list is treated
                // as Misc.
                log.WarnFormat("Unknown SQL File Type: {0}", lowerType);
                return SQLFileType.Misc;
            }
        }
    }
}
