/*
 * Builds a print job as an ordered list of items, each a text or a command tagged with a
 * PrintAttribute; helpers append cuts, feeds, buzzer settings and colour switches as command
 * items, and PrintJobItems exposes the live list.
 */
using System;
using System.Collections.ObjectModel;

namespace RENDALOR.Printing.Core
{
	public class PrintJob
	{
		Collection<PrintJobItem> m_printItems = new Collection<PrintJobItem>();

		public PrintJobItem AppendCommand(PrintAttribute attribute)
		{
			return AppendCommand(attribute, string.Empty);
		}

		public PrintJobItem AppendCommand(PrintAttribute attribute, string text)
		{
			var item = Append(attribute, text);
			item.IsCommand = true;
			return item;
		}

		public PrintJobItem AppendLine(PrintAttribute attribute, string text)
		{
			var item = Append(attribute, text);
			item.IsNewLine = true;

			return item;
		}

		public PrintJobItem Append(PrintAttribute attribute, string text)
		{
			var item = new PrintJobItem();

			item.Attribute = attribute;
			item.Text = text;
			// Reset explicitly so every item starts as inline text; AppendLine and AppendCommand
			// set their flag after this.
			item.IsNewLine = false;

			m_printItems.Add(item);

			return item;
		}

		/// <summary>
		/// Concatenates onto the last item whatever its kind, command or line; on an empty job it
		/// starts a plain None item instead.
		/// </summary>
		public PrintJobItem AppendLast(string text)
		{
			if (m_printItems.Count > 0)
			{
				var item = m_printItems[m_printItems.Count - 1];
				item.Text += text;
				return item;
			}
			else
			{
				return Append(PrintAttribute.None, text);
			}
		}

		public void Cut()
		{
			AppendCommand(PrintAttribute.Cut);
		}

		public void NewLine()
		{
			AppendLine(PrintAttribute.None, string.Empty);
		}

		public void Buzzer(int buzzerNumber, int numberOfCycles, uint pulseOnDuration, uint pulseOffDuration)
		{
			// Parameters go in as text, e.g. buzzer 1, 3 cycles, 100 on, 50 off gives
			// "BN=1,NC=3,ON=100,OFF=50".
			AppendCommand(PrintAttribute.Buzzer, string.Format("BN={0},NC={1},ON={2},OFF={3}", buzzerNumber, numberOfCycles, pulseOnDuration, pulseOffDuration));
		}

		public void Feed(int numberOfLines)
		{
			AppendCommand(PrintAttribute.Feed, Convert.ToString(numberOfLines));
		}

		public void SetAlternateColour()
		{
			AppendCommand(PrintAttribute.SetAlternateColour);
		}

		public void SetDefaultColour()
		{
			AppendCommand(PrintAttribute.SetDefaultColour);
		}

		public void Clear()
		{
			m_printItems.Clear();
		}

		public Collection<PrintJobItem> PrintJobItems
		{
			get { return m_printItems; }
		}
	}

	public class PrintJobItem
	{
		public PrintAttribute Attribute { get; set; }
		public string Text { get; set; }
		public bool IsCommand { get; set; }
		public bool IsNewLine { get; set; }
	}
}
