/*
 * Reads employee records from a delimited text file. The abstract base checks that the path
 * exists, stores it on ImportType, and opens it read-only before handing the stream to the
 * stream-based Import. The delimited subclass rewinds that stream and splits each line with the
 * configured delimiter and quote character. Line one becomes a map from upper-cased column names
 * to positions, and every later line becomes one EmployeeImportRecord whose fields are looked up
 * by name. A missing column or a short row yields an empty string, which goes to the inherited
 * Parse helpers along with a fallback value.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using RENDALOR.Common.Text;

namespace Workforce.LorlaTor.Services.Imports.Employees
{
    /// <summary>
    /// abstract class that defines basic delimited file importer
    /// </summary>
    public abstract class EmployeeFileImporter : EmployeeStreamImporter
    {
        /// <summary>
        /// Base Constructor
        /// </summary>
        /// <param name="filename">the file to import from</param>
        public EmployeeFileImporter(string filename)
        {
            // Both null and empty names raise ArgumentNullException, so an empty path is reported
            // the same way as a missing argument.
            if (string.IsNullOrEmpty(filename))
                throw new ArgumentNullException("filename");
            // Existence is checked only here, so a file removed between construction and Import
            // makes the FileStream open fail instead.
            if (!File.Exists(filename))
                throw new FileNotFoundException(string.Format("{0} does not exist", filename));

            // set the source type
            ImportType.Filename = filename;
        }

        /// <summary>
        /// Import from a file source
        /// </summary>
        public override IEnumerable<EmployeeImportRecord> Import()
        {
            // FileShare.ReadWrite lets the file be read while another process still holds it open
            // for writing.
            using (var stream = new FileStream(ImportType.Filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                // The delimited override builds its entire list before returning, so disposing the
                // stream when this returns loses no data.
                return Import(stream);
            }
        }
    }

    /// <summary>
    /// our delimited workforce importer class
    /// </summary>
    public class EmployeeDelimitedFileImporter : EmployeeFileImporter
    {
        /// <summary>
        /// the default escape character
        /// </summary>
        private const char DefaultEscapeChar = '\"';

        #region member variables

        /// <summary>
        /// escape character
        /// </summary>
        private char mEscapeChar;

        /// <summary>
        /// delimiter character
        /// </summary>
        private char mDelimitChar;

        #endregion

        #region constructors and destructors

        /// <summary>
        /// Base Constructor
        /// </summary>
        /// <param name="filename">the file to import from</param>
        /// <param name="delimitChar">the delimiter character</param>
        public EmployeeDelimitedFileImporter(string filename, GenericImportTypeCode code, char delimitChar)
            : this(filename, code, delimitChar, DefaultEscapeChar)
        {
            // no-op
        }

        /// <summary>
        /// Base Constructor
        /// </summary>
        /// <param name="filename">the file to import from</param>
        /// <param name="delimitChar">the delimiter character</param>
        public EmployeeDelimitedFileImporter(string filename, GenericImportTypeCode code, char delimitChar, char escapeChar)
            : base(filename)
        {
            // set the source type
            ImportType.Code = code;

            // set the delimiter and escape character
            mDelimitChar = delimitChar;
            // The escape character is used as the tokeniser's quote character, so a delimiter
            // inside a quoted field does not split it.
            mEscapeChar = escapeChar;
        }
        #endregion

        /// <summary>
        /// parse the header line and define it
        /// </summary>
        /// <param name="lineArray"></param>
        private static Dictionary<string, int> ParseHeaderLine(string[] lineArray)
        {
            // Maps each header name to its zero-based column position, which GetField later uses
            // to index data rows.
            var dict = new Dictionary<string, int>();

            for (int n = 0; n < lineArray.Length; ++n)
            {
                // Upper-casing makes header matching case-insensitive against the upper-case keys
                // used in Import. With duplicate names the later column wins: "Email,EMAIL" maps
                // EMAIL to 1.
                string str = lineArray[n].ToUpperInvariant();
                dict[str] = n;
            }
            return dict;
        }

        /// <summary>
        /// retrieves the field
        /// </summary>
        /// <param name="indices"></param>
        /// <param name="key"></param>
        /// <param name="array"></param>
        private static string GetField(Dictionary<string, int> indices, string key, string[] array)
        {
            // Returns an empty string when the column is absent or the row is shorter than the
            // header. For example, with EMAIL at index 5 and a row of 3 tokens, the result is
            // empty rather than an IndexOutOfRangeException.
            return indices.ContainsKey(key) && indices[key] < array.Length ? array[indices[key]] : string.Empty;
        }

        #region overridden base class methods

        /// <summary>
        /// Import something from the data stream
        /// </summary>
        public override IEnumerable<EmployeeImportRecord> Import(Stream stream)
        {
            var lst = new List<EmployeeImportRecord>();

            // Rewinding requires a seekable stream and ensures the header is the first line read,
            // even if the caller has already advanced the stream.
            stream.Position = 0;

            int lineNumber = 0;

            // Disposing the StreamReader also closes the underlying stream, so the stream cannot
            // be reused after Import returns.
            using (var reader = new StreamReader(stream))
            {
                string line = null;
                Dictionary<string, int> fieldIndices = null;
                // One tokeniser is created and re-pointed at each line with Reset, rather than
                // built again per line.
                var tokeniser = Tokeniser(mDelimitChar, mEscapeChar);

                while ((line = reader.ReadLine()) != null)
                {
                    ++lineNumber;

                    // reset the line
                    tokeniser.Reset(line);
                    var lineArray = tokeniser.GetTokenArray();

                    // check if this is the first line and if it is the
                    // headerline, create a map
                    if (lineNumber == 1)
                        fieldIndices = ParseHeaderLine(lineArray);
                    else
                    {
                        if (fieldIndices == null)
                            return null;

                        var record = new EmployeeImportRecord();

                        record.EmployeeCode = ParseString(GetField(fieldIndices, "EMPLOYEECODE", lineArray));
                        record.SiteCode = ParseString(GetField(fieldIndices, "SITECODE", lineArray));
                        record.DefaultAreaDescription = ParseString(GetField(fieldIndices, "DEFAULTAREA", lineArray));
                        record.Salutation = ParseString(GetField(fieldIndices, "SALUTATION", lineArray));
                        // First and last names are stored upper-cased with the invariant culture,
                        // unlike the other text fields, which keep their case.
                        record.FirstName = ParseString(GetField(fieldIndices, "FIRSTNAME", lineArray)).ToUpperInvariant();
                        record.LastName = ParseString(GetField(fieldIndices, "LASTNAME", lineArray)).ToUpperInvariant();
                        record.Gender = ParseString(GetField(fieldIndices, "GENDER", lineArray));
                        // Absent dates get DateTime.MinValue as their fallback; TERMINATIONDATE
                        // and STARTDATE are handled the same way below.
                        record.DateOfBirth = ParseDateTime(GetField(fieldIndices, "DOB", lineArray), DateTime.MinValue);
                        record.Address1 = ParseString(GetField(fieldIndices, "ADDRESS1", lineArray));
                        record.Address2 = ParseString(GetField(fieldIndices, "ADDRESS2", lineArray));
                        record.Suburb = ParseString(GetField(fieldIndices, "SUBURB", lineArray));
                        record.PostCode = ParseString(GetField(fieldIndices, "POSTCODE", lineArray));
                        record.StateDescription = ParseString(GetField(fieldIndices, "STATE", lineArray));
                        record.PhoneHome = ParseString(GetField(fieldIndices, "PHONEHOME", lineArray));
                        record.PhoneMobile = ParseString(GetField(fieldIndices, "PHONEMOBILE", lineArray));
                        record.Email = ParseString(GetField(fieldIndices, "EMAIL", lineArray));
                        record.ContactName = ParseString(GetField(fieldIndices, "CONTACTNAME", lineArray));
                        record.ContactPhone = ParseString(GetField(fieldIndices, "CONTACTPHONE", lineArray));
                        // Numeric fields fall back to zero, so an absent or empty salary column
                        // yields 0.0.
                        record.SalaryWeeklyAmount = ParseDecimal(GetField(fieldIndices, "SALARYWEEKLYAMOUNT", lineArray), 0.0M);
                        record.StartDate = ParseDateTime(GetField(fieldIndices, "STARTDATE", lineArray), DateTime.MinValue);
                        record.PreferredHours = ParseDecimal(GetField(fieldIndices, "PREFERREDHOURS", lineArray), 0.0M);
                        record.PayrollReportingDescription = ParseString(GetField(fieldIndices, "PAYROLLREPORTING", lineArray));

                        // LimitByArea needs both a value and a Specified flag, so that downstream
                        // code can tell an absent column from an explicit value.
                        var strLimitByArea = GetField(fieldIndices, "LIMITBYAREA", lineArray);

                        // An empty or absent column defaults to true and is marked unspecified. A
                        // non-empty value is parsed with true as its fallback and is marked
                        // specified.
                        if (string.IsNullOrEmpty(strLimitByArea))
                        {
                            record.LimitByArea = true;
                            record.LimitByAreaSpecified = false;
                        }
                        else
                        {
                            record.LimitByArea = ParseBool(strLimitByArea, true);
                            record.LimitByAreaSpecified = true;
                        }

                        record.Comments = ParseString(GetField(fieldIndices, "COMMENTS", lineArray));
                        record.WorkingHoursDescription = ParseString(GetField(fieldIndices, "WORKINGHOURS", lineArray));
                        record.TerminationDate = ParseDateTime(GetField(fieldIndices, "TERMINATIONDATE", lineArray), DateTime.MinValue);
                        record.PayrollCycleDescription = ParseString(GetField(fieldIndices, "PAYROLLCYCLE", lineArray));
                        record.EmployeeTypeDescription = ParseString(GetField(fieldIndices, "EMPLOYEETYPE", lineArray));

                        // WAGERATES holds several rates in one field, separated by commas. If the
                        // file delimiter is also a comma, the field must be quoted in the file.
                        var strWageRates = GetField(fieldIndices, "WAGERATES", lineArray);

                        if (!string.IsNullOrEmpty(strWageRates))
                        {
                            // For example, "12.50,15.00" gives [12.50, 15.00], and "12.5,,x" gives
                            // 12.5 followed by the 0.0 fallback for each of the other two pieces.
                            var split = strWageRates.Split(',');
                            var array = new List<decimal>(split.Length);

                            foreach (var x in split)
                                array.Add(ParseDecimal(x, 0.0M));

                            // WageRates is assigned only when the column has content; otherwise it
                            // keeps whatever value the record was constructed with.
                            record.WageRates = array;
                        }

                        record.SuperFundDescription = ParseString(GetField(fieldIndices, "SUPERFUND", lineArray));
                        record.MemberNumber = ParseString(GetField(fieldIndices, "MEMBERNUMBER", lineArray));
                        record.TaxFileNumber = ParseString(GetField(fieldIndices, "TAXFILENUMBER", lineArray));
                        record.CalendarDescription = ParseString(GetField(fieldIndices, "CALENDAR", lineArray));

                        // Every data line produces one record here, and no required-field
                        // validation happens at this stage.
                        lst.Add(record);
                    }
                }
            }

            // A file that contains only a header line produces an empty list.
            return lst;
        }
        #endregion
        /// <summary>
        /// creates a tokeniser
        /// </summary>
        private static StrTokenizer Tokeniser(char delimiter, char escape)
        {
            var tok = new StrTokenizer();

            // The same delimiter applies to every line, header included, so header and data must
            // use the same separator.
            tok.SetDelimiterChar(delimiter);
            tok.SetQuoteChar(escape);
            tok.SetIgnoredMatcher(StrMatcher.NoneMatcher);
            // The trimmer strips surrounding whitespace from each token, so " Email " in the
            // header still matches EMAIL.
            tok.SetTrimmerMatcher(StrMatcher.TrimMatcher);
            // Empty tokens are kept as empty strings rather than being dropped, so column
            // positions stay aligned with the header. For example, "A,,C" yields three tokens, and
            // C remains at index 2.
            tok.SetEmptyTokenAsNull(false);
            tok.SetIgnoreEmptyTokens(false);

            return tok;
        }
    }
}
