/*
 * Style values for one element; the dictionaries set every property except Width, and Prefix and
 * Suffix stay null until they do.
 */
namespace RENDALOR.Printing.Core
{
	public class PrintableElementStyle
	{
		public int Width { get; set; }

		#region Printer Config Details
		public bool IsBold { get; set; }
		public bool IsUnderline { get; set; }
		public bool IsDoubleHeight { get; set; }
		public bool IsDoubleWidth { get; set; }
		public TextAlignment TextAlignment { get; set; }
		public bool UseAlternateColour { get; set; }
		public string Suffix { get; set; }
		public string Prefix { get; set; } 
		#endregion
	}
}
