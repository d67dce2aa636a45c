/*
 * Element dictionary that gives every attribute neutral defaults: no width, no prefix or suffix,
 * left alignment and every style flag off.
 */
using System;
using RENDALOR.Printing.Core;
namespace RENDALOR.Printing.Layout
{
	public class EmptyElementDictionary : IElementDictionary
	{
		public bool RequiresWidth(PrintAttribute attribute)
		{
			return false;
		}

		/// <summary>
		/// Zero here pairs with RequiresWidth being false for every attribute.
		/// </summary>
		public int DefaultWidth(PrintAttribute attribute)
		{
			return 0;
		}

		public string DefaultSuffix(PrintAttribute attribute)
		{
			return string.Empty;
		}

		public string DefaultPrefix(PrintAttribute attribute)
		{
			return string.Empty;
		}

		public bool IsJustified(PrintAttribute attribute)
		{
			return false;
		}

		public TextAlignment DefaultAlignment(PrintAttribute attribute)
		{
			return TextAlignment.Left;
		}

		public bool DefaultBold(PrintAttribute attribute)
		{
			return false;
		}

		public bool IsDoubleHeight(PrintAttribute attribute)
		{
			return false;
		}

		public bool IsDoubleWidth(PrintAttribute attribute)
		{
			return false;
		}

		public bool IsUnderline(PrintAttribute attribute)
		{
			return false;
		}

		/// <summary>
		/// Copies each attribute query into the element's flags and style, then recurses, so a
		/// whole subtree gets plain styling; Prefix and Suffix become empty rather than staying
		/// null.
		/// </summary>
		public void DefineStyle(PrintableElement element)
		{
			element.IsJustified = this.IsJustified(element.Attribute);
			element.Style.IsDoubleHeight = this.IsDoubleHeight(element.Attribute);
			element.Style.IsDoubleWidth = this.IsDoubleWidth(element.Attribute);
			element.Style.IsUnderline = this.IsUnderline(element.Attribute);
			element.Style.Prefix = this.DefaultPrefix(element.Attribute);
			element.Style.Suffix = this.DefaultSuffix(element.Attribute);
			element.RequiresWidth = this.RequiresWidth(element.Attribute);
			element.Style.TextAlignment = this.DefaultAlignment(element.Attribute);
			element.Style.IsBold = this.DefaultBold(element.Attribute);
			element.Style.UseAlternateColour = this.IsAlternateColour(element.Attribute);

			// Children are styled from their own attribute with no None check, so a None child is
			// reset to these defaults too.
			foreach (var item in element.Elements)
			{
				DefineStyle(item);
			}
		}

		public bool IsAlternateColour(PrintAttribute attribute)
		{
			return false;
		}
	}
}
