using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace RENDALOR.Configuration
{
	/// <summary>
	/// Defines a configuration that is based wrapped around an
	/// initialisation file.
	/// </summary>
	public class IniConfiguration : AbstractFileConfiguration
	{
		// comment characters
		private const string COMMENT = "#;";

		// seperator characters
		private const string SEPERATOR = "=:";
		public IniConfiguration() { }

		/// <summary>
		/// Create a new <c>IniConfiguration (which is a AbstractFileConfiguration)</c> based around the
		/// initialisation file <paramref name="filename" /> specified.
		/// </summary>
		public IniConfiguration(string filename) : base(filename) { }

		// methods

		private string FormatValue(string value) {
			if (value.IndexOfAny(COMMENT.ToCharArray()) >= 0 || value.StartsWith("\"") || value.StartsWith("\'")) {
				return String.Format("\"{0}\"",value.Replace("\"","\\\""));
			}
			return value;
		}

		private string ParseValue(string value) {
			// just in case there is a space seperator
			value = value.Trim();

			// determine if the value is quoted
			bool quoted = value.StartsWith("\"") || value.StartsWith("\'");

			bool finished = false;
			bool trap = false;

			// determine the 'end quote' character
			char quote = quoted ? value[0] : '\0';

			int start = quoted ? 1 : 0;

			var sb = new StringBuilder();

			char c;
			while (start < value.Length && !finished) {
				c = value[start];
				if (quoted) {
					if ('\\' == c && !trap) {
						trap = true;
					}
					else if (!trap && quote == c) {
						finished = true; // don't add the quote to the value
					}
					else if (trap && quote == c) {
						trap = false;
						sb.Append(c);
					}
					else {
						if (trap) {
							trap = false;
							sb.Append('\\');
						}
						sb.Append(c);
					}
				}
				else {
					if (COMMENT.IndexOf(c) == -1) {
						sb.Append(c);
					}
					else {
						finished = true;
					}
				}

				start++;
			}

			String s = sb.ToString();
			if (!quoted) {
				s = s.Trim();
			}
			return s;
		}

		/// <summary>
		/// Check to see if the string is a section line.
		/// </summary>
		/// <param name="line">The line to check.</param>
		/// <returns>true when the line is a section line.</returns>
		protected bool IsSectionLine(string line) {
			if (String.IsNullOrEmpty(line)) {
				return false;
			}
			return (line.StartsWith("[") && line.EndsWith("]"));
		}

		/// <summary>
		/// Check to see if the string is a comment line.
		/// </summary>
		/// <param name="line">The line to check.</param>
		/// <returns>true when the line is a comment line.</returns>
		protected bool IsCommentLine(string line) {
			if (line == null) {
				return false;
			}
			return ((line.Length < 1) || (COMMENT.IndexOf(line[0]) >= 0));
		}

		public IEnumerable<string> Sections {
			get 
			{
				var s1 = new List<string>();

				IEnumerable<string> keys = GetKeys ();
				foreach(string key in keys) {
					int n = key.IndexOf(".");
					if (n >= 0) {
						// section name - up to the first dot.
						string section = key.Substring(0,n);
						if (!s1.Any (o => o == section)) {
							s1.Add (section);
						}
					}
				}

				return s1.OrderBy (o => o);
			}
		}


		// AbstractSaveConfiguration

		/// <summary>
		/// Saves the configuration to the specified stream.
		/// </summary>
		/// <param name="stream">The stream to save to.</param>
		public override void Save(Stream stream) {
			var writer = new StreamWriter(stream, Encoding);
				
			// enumerate through the sections
			IEnumerable<string> sections = Sections;
			// properties outside any section are written before the first section
			foreach (string key in GetKeys().Where(k => k.IndexOf(".") < 0)) {
				object value = GetProperty(key);
				foreach (object v in (value is IList ? (IList)value : new object[] { value })) {
					writer.Write(key);
					writer.Write(" = ");
					writer.Write(FormatValue(v.ToString()));
					writer.WriteLine();
				}
			}
			foreach (string section in sections) {
				// section
				writer.Write("[");
				writer.Write(section);
				writer.Write("]");
				writer.WriteLine();

				// subset the section, and save the properties
				IConfiguration c = Subset(section);
				IEnumerable<string> se = c.GetKeys();
				foreach (String key in se) {
					object value = c.GetProperty(key);
					if (value is IList) {
						foreach (object v in (System.Collections.IList)value) {
							// property
							writer.Write(key);
							writer.Write(" = ");
							writer.Write(FormatValue(v.ToString()));
							writer.WriteLine();
						}
					}
					else {
						// property
						writer.Write(key);
						writer.Write(" = ");
						writer.Write(FormatValue(value.ToString()));
						writer.WriteLine();
					}
				}
				writer.WriteLine();
			}
			writer.Flush();
		}


		// AbstractConfiguration

		/// <summary>
		/// Loads the configuration from the specified stream.
		/// </summary>
		/// <param name="stream">Input stream.</param>
		public override void Load(Stream stream) {
			try {
				var reader = new StreamReader(stream, Encoding);
				string line = reader.ReadLine();
				String section = String.Empty;
				while (line != null) {
					// remove any beginning or trailing spaces
					line = line.Trim();

					if (!IsCommentLine(line)) {
						if (IsSectionLine(line)) {
							// section
							section = line.Substring(1, line.Length - 2) + ".";
						}
						else {
							// parse the property
							string key = String.Empty;
							string value = String.Empty;

							// split to key and value
							int n = line.IndexOf("=");
							if (n >= 0) {
								key = section + line.Substring(0, n);
								value = ParseValue(line.Substring(n + 1));
							}
							else {
								n = line.IndexOf(":");
								if (n >= 0) {
									key = section + line.Substring(0, n);
									value = ParseValue(line.Substring(n + 1));
								}
								else {
									key = section + line;
								}
							}

							// add the key value pair
							AddProperty(key.Trim(), value);
						}
					}
					// read next line
					line = reader.ReadLine();
				}
			}
			catch (IOException e) {
				throw new ConfigurationRuntimeException("Unable to load the configuration", e);
			}
		}
	}
}
