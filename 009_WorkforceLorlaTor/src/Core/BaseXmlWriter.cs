using System.Xml;
using System.Xml.XPath;

namespace Workforce.LorlaTor.Core
{
	/// <summary>
	/// Base class for classes that can write XML documents.
	/// </summary>
	public class BaseXmlWriter
	{
		#region Private Data Members

		private XmlDocument doc = new XmlDocument();
		#endregion

		#region Public Properties

		public IXPathNavigable Document
		{
			get { return doc; }
		}

		#endregion

		#region Public Methods

		public void Clear()
		{
			doc = new XmlDocument();
		}

		/// <summary>
		/// Creates base Schedule element.
		/// </summary>
		/// <param name="nodeName">The name of the element.</param>
		public IXPathNavigable CreateElement(string nodeName)
		{
			return CreateElement(null, nodeName);
		}

		/// <summary>
		/// Appends a new child to an existing parent node
		/// </summary>
		public void AppendChild(IXPathNavigable node)
		{
			doc.CreateNavigator().AppendChild(node.CreateNavigator());
		}

		/// <summary>
		/// Appends a new child to an existing parent node
		/// </summary>
		public void AppendChild(IXPathNavigable parent,IXPathNavigable node)
		{
			parent.CreateNavigator().AppendChild(node.CreateNavigator());
		}

		/// <summary>
		/// Creates base Schedule element.
		/// </summary>
		/// <param name="parent">A parent node to be added to (can be null). **WARNING** Node needs to be created in the doc top level before hand</param>
		/// <param name="nodeName">The name of the element.</param>
		public IXPathNavigable CreateElement(IXPathNavigable parent, string nodeName)
		{
			XmlNode node = doc.CreateElement(nodeName);
			XmlNode parentNode = parent as XmlNode;

			if (parentNode != null && (parentNode == doc || parentNode.OwnerDocument == doc))
			{
				parentNode.AppendChild(node);
			}
			else if (parent != null)
			{
				parent.CreateNavigator().AppendChild(node.CreateNavigator());
			}

			return node;
		}

		/// <summary>
		/// Writes an attribute to an existing element
		/// </summary>
		/// <param name="parent">The element to assign to</param>
		/// <param name="nodeName">The name of the attribute to write</param>
		/// <param name="value">The value of the attribute to write</param>
		public void WriteAttribute(IXPathNavigable parent, string nodeName, string value)
		{
			parent.CreateNavigator().CreateAttribute(string.Empty, nodeName, string.Empty, value);
		}

		/// <summary>
		/// Writes the passed in nodename and value as a child of the parent
		/// </summary>
		public IXPathNavigable WriteWideString(IXPathNavigable parent,string nodeName,string value)
		{
			XmlNode node = doc.CreateElement(nodeName);
			node.AppendChild(doc.CreateTextNode(value));

			if (parent != null)
			{
				parent.CreateNavigator().AppendChild(node.CreateNavigator());
			}

			return node;
		}

		/// <summary>
		/// Writes the passed in nodename and value as a child of the parent
		/// Calls ToString() on the value object before writing
		/// </summary>
		public IXPathNavigable WriteWideString(IXPathNavigable parent,string nodeName,object value)
		{
			return WriteWideString(parent,nodeName,value.ToString());
		}
		#endregion
	}
}
