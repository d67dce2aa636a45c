/*
 * One level of an element tree: creates and appends named elements and finds one by attribute or
 * by name.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace RENDALOR.Printing.Core
{
	public class PrintableElements : Collection<PrintableElement>
	{
		public PrintableElement AddElement(string name)
		{
			return AddElement(PrintAttribute.None, name);
		}

		public PrintableElement AddElement(PrintAttribute attribute, string name)
		{
			var element = new PrintableElement();
			element.Attribute = attribute;
			element.Name = name;

			Add(element);

			return element;
		}

		/// <summary>
		/// Adding an element to a section
		/// </summary>
		/// <returns></returns>
		public PrintableElement AddElement()
		{
			var element = new PrintableElement();
			element.Attribute = PrintAttribute.None;
			Add(element);
			return element;
		}

		/// <summary>
		/// Depth-first: each item is checked before its subtree, so the first match in collection
		/// order at any depth wins; with no match the result is null.
		/// </summary>
		public PrintableElement GetElement(PrintAttribute attibute)
		{
			foreach (var item in this)
			{
				if (item.Attribute == attibute)
				{
					return item;
				}
				else
				{
					var element = item.Elements.GetElement(attibute);
					if (element != null)
						return element;
				}
			}

			return null;
		}

		/// <summary>
		/// Searches only this level and then the direct children of its items, returning null when
		/// neither holds the name.
		/// </summary>
		public PrintableElement GetElement(string name)
		{
			var element = this.FirstOrDefault(item => item.Name == name);

			if (element == null)
			{
				element = this.SelectMany(item => item.Elements).FirstOrDefault(item => item.Name == name);
			}

			return element;
		}
	}
}
