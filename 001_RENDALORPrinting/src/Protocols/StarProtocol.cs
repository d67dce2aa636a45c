/*
 * Produces printer command strings for TextPrinter. Most are the escape character followed by a
 * letter, and the toggles add a one or zero byte. Double width uses single control characters with
 * no escape prefix. Buzzer turns comma-separated key=value text into a fixed sequence of raw
 * character values.
 */
using System;
using System.Globalization;



namespace RENDALOR.Printing.Protocols
{
    public class StarProtocol : IPrinterProtocol
    {
        /// <summary>
        /// Shared prefix, character 0x1B, for every command except double width and the buzzer
        /// output.
        /// </summary>
        static string Esc = "" + (char)0x1B;
        static string DoubleHeight = "h";
        static string Emphaized = "E";
        static string NoEmphazied = "F";
        static string Underline = "-";
        static string CutCode = "d";
        static string OnCode = "" + ((char)1);
        static string OffCode = "" + ((char)0);
        static string InitCode = "@";
        static string DoubleWidthOnCode = "" + (char)14;
        static string DoubleWidthOffCode = "" + (char)20;

        #region IPrinterProtocol Members

        /// <summary>
        /// The line count becomes a single character, so Feed(3) yields escape, 'a', then character
        /// 3.
        /// </summary>
        public string Feed(int numberOfLines)
        {
            return Esc + "a" + (char)numberOfLines;
        }

        public string Cut()
        {
            return Esc + CutCode + OnCode;
        }

        /// <summary>
        /// Any pair that '=' does not split into exactly two parts is ignored, as is any unknown
        /// key, and a missing key leaves its value at 0. Values parse with the invariant culture,
        /// and a non-numeric value throws FormatException. For example, "BN=2,ON=5" gives
        /// characters 2, 5, 0, 2, 0 and a closing NUL.
        /// </summary>
        public string Buzzer(string data)
        {
            int count = 0;
            int onAmount = 0;
            int offAmount = 0;
            int buzzType = 0;

            foreach (string b in data.Split(','))
            {
                string[] kvp = b.Split('=');
                if (kvp.GetUpperBound(0) == 1)
                {
                    if (kvp[0] == "BN")
                    {
                       count = Convert.ToInt32(kvp[1], CultureInfo.InvariantCulture);
                    }
                    else if (kvp[0] == "NC")
                    {
                        buzzType = Convert.ToInt32(kvp[1], CultureInfo.InvariantCulture);
                    }
                    else if (kvp[0] == "ON")
                    {
                        onAmount = Convert.ToInt32(kvp[1], CultureInfo.InvariantCulture);
                    }
                    else if (kvp[0] == "OFF")
                    {
                        offAmount = Convert.ToInt32(kvp[1], CultureInfo.InvariantCulture);
                    }
                }

            }

            // Each value is cast directly to a character, so only its numeric value reaches the
            // output.
            return "" + (char)count
                + (char)onAmount
                + (char)offAmount
                + "" + (char)count//stop on the amount bussed; same as count
                + (char)buzzType + "\0";
        }

        /// <summary>
        /// The barcode text sits between a fixed escape header and a trailing character 30, and its
        /// content is not checked.
        /// </summary>
        public string BarCode(string barcode)
        {
            return Esc + "bH" + "I" + "I" + "P" +
                    barcode
                    + (char)(30);
        }

        public string InitalisationCode
        {
            get { return Esc + InitCode ; }
        }

        public string BoldOn
        {
            get {return Esc + Emphaized;}
        }

        public string BoldOff
        {
            get {return Esc + NoEmphazied ;}
        }

        public string UnderlineOn
        {
            get {return Esc + Underline + OnCode;}
        }

        public string UnderlineOff
        {
            get {return Esc +Underline + OffCode  ;}
        }

        public string DoubleHeightOn
        {
            get {return Esc + DoubleHeight + OnCode;}
        }

        public string DoubleHeightOff
        {
            get {return Esc+ DoubleHeight + OffCode ;}
        }

        public string DoubleWidthOn
        {
            get {return DoubleWidthOnCode;}
        }

        public string DoubleWidthOff
        {
            get {return DoubleWidthOffCode ;}
        }

        public string AlternateColourOn
        {
            get { return Esc + "4"; }
        }

        public string AlternateColourOff
        {
            get { return Esc + "5"; }
        }

        #endregion
    }
}
