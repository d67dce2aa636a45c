/*
 * Node of the docket element tree: a name, an attribute that picks its dictionary styling, layout
 * flags, its own child list and a replaceable style.
 */
using System;

namespace RENDALOR.Printing.Core
{
	public class PrintableElement
	{
		PrintableElements m_elements = new PrintableElements();
		PrintableElementStyle m_style = new PrintableElementStyle();

		public string Name { get; set; }
		public PrintAttribute Attribute { get; set; }

		public bool IsJustified { get; set; }
		public bool RequiresWidth { get; set; }

		public PrintableElements Elements { get { return m_elements; } }

		public PrintableElementStyle Style
		{
			get { return m_style; }
			set { m_style = value; }
		}
	}
}
