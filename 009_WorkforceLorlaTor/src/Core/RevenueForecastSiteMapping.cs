/*
 * Groups the revenue streams of one site with its hourly and daily forecast settings. The
 * constructor starts Site and both configs as new objects, so they begin non-null. The stream list
 * only changes through the clear and add methods.
 */
using System.Collections.Generic;

namespace Workforce.LorlaTor.Core
{
	public class RevenueForecastSiteMapping
	{
		/// <summary>
		/// Keeps insertion order and allows duplicates, since neither add method checks for
		/// existing entries.
		/// </summary>
		private System.Collections.Generic.List<RevenueStream> m_revenueStreams = new System.Collections.Generic.List<RevenueStream>();

		public RevenueForecastSiteMapping()
		{
			Site = new SimpleArea();
			HourlyConfig = new RevenueForecastHourlyConfig();
			DailyConfig = new RevenueForecastDailyConfig();

		}

		public SimpleArea Site { get; set; }
		public RevenueForecastHourlyConfig HourlyConfig { get; set; }
		public RevenueForecastDailyConfig DailyConfig { get; set; }

		public void ClearRevenueStreams()
		{
			m_revenueStreams.Clear();
		}

		public void AddRevenueStream(RevenueStream revenueStream)
		{
			m_revenueStreams.Add(revenueStream);
		}

		/// <summary>
		/// AddRange throws ArgumentNullException for a null sequence; null items inside the
		/// sequence are kept.
		/// </summary>
		public void AddRevenueStream(System.Collections.Generic.IEnumerable<RevenueStream> revenueStream)
		{
			m_revenueStreams.AddRange(revenueStream);
		}


		public System.Collections.Generic.IEnumerable<RevenueStream> RevenueStreams
		{
			get { return m_revenueStreams; }
		}
	}
}
