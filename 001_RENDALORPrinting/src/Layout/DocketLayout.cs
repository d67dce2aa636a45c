/*
 * Base for docket layouts: a subclass's Setup builds a tree of printable elements, then every
 * element carrying an attribute is styled by the supplied dictionary.
 */
using System;
using RENDALOR.Printing.Core;
namespace RENDALOR.Printing.Layout
{
	public abstract class DocketLayout
	{
		IElementDictionary m_dictionary;
		PrintableElements m_elements = new PrintableElements();

		int m_id;
		string m_name;
		LayoutType m_layoutType;

		protected abstract void Setup();

		public DocketLayout(IElementDictionary dictionary, LayoutType layoutType)
		{
			if (dictionary == null)
				throw new ArgumentNullException("dictionary");

			m_dictionary = dictionary;
			this.LayoutType = layoutType;

			Elements.Clear();
			// Runs before the derived constructor body, so Setup cannot rely on state set there;
			// LoadDefaults must follow because it styles the tree Setup builds.
			Setup();
			LoadDefaults();
		}

		public int Id
		{
			get { return m_id; }
			set { m_id = value; }
		}

		public string Name
		{
			get { return m_name; }
			set { m_name = value; }
		}

		public LayoutType LayoutType
		{
			get { return m_layoutType; }
			set { m_layoutType = value; }
		}

		public PrintableElements Elements
		{
			get { return m_elements; }
		}

		protected void LoadDefaults()
		{
			foreach (var item in Elements)
			{
				LoadDefault(item);
			}
		}

		/// <summary>
		/// Containers with PrintAttribute.None keep their default style, but their children are
		/// still visited and styled.
		/// </summary>
		protected void LoadDefault(PrintableElement element)
		{
			if (element.Attribute != PrintAttribute.None)
			{
				m_dictionary.DefineStyle(element);
			}

			foreach (var item in element.Elements)
			{
				this.LoadDefault(item);
			}
		}
	}
}
