/*
 * Two printer protocols that turn job commands and style toggles into control strings:
 * EmptyProtocol returns an empty string for everything, so text passes through with no codes,
 * while EpsonProtocol builds each code by concatenating the Esc or Gs value with a command letter
 * and an argument.
 */
namespace RENDALOR.Printing.Protocols
{
    public interface IPrinterProtocol
    {
        string Cut();
        string Feed(int numberOfLines);
        string Buzzer(string data);
        string BarCode(string barcode);
        string InitalisationCode { get; }
        string BoldOn { get; }
        string BoldOff { get; }
        string UnderlineOn { get; }
        string UnderlineOff { get; }
        string DoubleHeightOn { get; }
        string DoubleHeightOff { get; }
        string DoubleWidthOn { get;}
        string DoubleWidthOff { get; }
        string AlternateColourOn { get; }
        string AlternateColourOff { get; }
    }

	public class EmptyProtocol : IPrinterProtocol
	{
		#region IPrinterProtocol Members

		public string Cut()
		{
			return string.Empty;
		}

		public string Feed(int numberOfLines)
		{
			return string.Empty;
		}

		public string Buzzer(string data)
		{
			return string.Empty;
		}

		public string BarCode(string barcode)
		{
			return string.Empty;
		}

		public string InitalisationCode
		{
			get { return string.Empty; }
		}

		public string BoldOn
		{
			get { return string.Empty; }
		}

		public string BoldOff
		{
			get { return string.Empty; }
		}

		public string UnderlineOn
		{
			get { return string.Empty; }
		}

		public string UnderlineOff
		{
			get { return string.Empty; }
		}

		public string DoubleHeightOn
		{
			get { return string.Empty; }
		}

		public string DoubleHeightOff
		{
			get { return string.Empty; }
		}

		public string DoubleWidthOn
		{
			get { return string.Empty; }
		}

		public string DoubleWidthOff
		{
			get { return string.Empty; }
		}

		public string AlternateColourOn
		{
			get { return string.Empty; }
		}

		public string AlternateColourOff
		{
			get { return string.Empty; }
		}

		#endregion
	}

	public partial class EpsonProtocol : IPrinterProtocol
	{
		static string Gs = "" + (char)0x1D;
		static string Esc = "" + (char)0x1B;
		static int Emphasized = 0x08;
		static int DoubleHeight = 0x10;
		static int DoubleWidth = 0x20;
		static int Underline = 0x80;
		static int FontB = 0x01;

		/// <summary>
		/// The int overload writes the count as one byte after the "d" letter; the string
		/// overload below appends caller-formatted text instead.
		/// </summary>
		public string Feed(int numberOfLines)
		{
			return Esc + "d" + ((char)numberOfLines);
		}

		private string Reset() 
		{
			return Esc + "!" + ((char)FontB);
		}

		/// <summary>
		/// Style codes OR FontB with one flag, e.g. FontB | Emphasized = 0x01 | 0x08 = 0x09, cast
		/// to a char after the "1" letter.
		/// </summary>
		public string StringCode(int data)
		{
			return Esc + "1" + ((char)data);
		}

		public string Cut()
		{
			return Gs + "V" + ((char)0);
		}

		public string Feed(string data)
		{
			return Esc + "d" + data;
		}

		/// <summary>
		/// The ESC/POS command set has no buzzer, so nothing is sent.
		/// </summary>
		public string Buzzer(string data)
		{
			return string.Empty;
		}

		/// <summary>
		/// Prints the barcode as CODE39 (system 4), ended by a NUL.
		/// </summary>
		public string BarCode(string barcode)
		{
			return Gs + "k" + ((char)4) + barcode + ((char)0);
		}
		public string InitalisationCode
		{
			get { return Esc + "@"; }
		}
		public string BoldOn
		{
			get { return StringCode(FontB | Emphasized); }
		}
		/// <summary>
		/// Every Off property returns the same Reset string, so switching one style off emits the
		/// same code as switching any other off.
		/// </summary>
		public string BoldOff
		{
			get { return Reset(); }
		}
		public string UnderlineOn
		{
			get { return StringCode(FontB | Underline); }
		}
		public string UnderlineOff
		{
			get { return Reset(); }
		}
		public string DoubleHeightOn
		{
			get { return StringCode(FontB | DoubleHeight); }
		}
		public string DoubleHeightOff
		{
			get { return Reset(); }
		}
		public string DoubleWidthOn
		{
			get { return StringCode(FontB | DoubleWidth); }
		}
		public string DoubleWidthOff
		{
			get { return Reset(); }
		}

		/// <summary>
		/// Colour toggles take a char argument of 1 for on and 0 for off.
		/// </summary>
		public string AlternateColourOn
		{
			get { return Esc + "r" + ((char)1); }
		}

		public string AlternateColourOff
		{
			get { return Esc + "r" + ((char)0); }
		}
	}
}
