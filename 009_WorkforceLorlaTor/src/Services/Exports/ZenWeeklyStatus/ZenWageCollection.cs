/*
 * Accumulates wage records grouped by identifier, merging records for the same day, user, site and
 * location so each group holds at most one record for each such combination. Callers add records,
 * then walk Keys and fetch each group with Values; Clear empties every group.
 */
using RENDALOR.Configuration;
using log4net;
using Workforce.LorlaTor.Core;
using System.Collections.Generic;
using System.Linq;
using System;

namespace Workforce.LorlaTor.Services.Exports.ZenWeeklyStatus
{
	public class ZenWageCollection
	{
		#region Member Vairables
		/// <summary>
		/// Holds the caller's record objects themselves, so later merges change instances the
		/// caller passed in.
		/// </summary>
		Dictionary<ZenGlobalIdentifier, List<ZenWageRecord>> m_dict = new Dictionary<ZenGlobalIdentifier, List<ZenWageRecord>>();
		#endregion

		public void AddWageRecord(String globalSerialNumber, int globalSiteId, ZenWageRecord wageRecord)
		{
			var id = new ZenGlobalIdentifier(globalSerialNumber, globalSiteId);

			if (m_dict.ContainsKey(id))
			{				
				// Only the date part is compared. For example, a record for 09:00 with 3.5 hours
				// and cost 40, followed by one for 17:00 on the same day with 2 hours and cost 25,
				// leaves one stored record with 5.5 hours and cost 65.
				var previousWageRecord = m_dict[id].FirstOrDefault(o => o.RosterDetailDate.Date == wageRecord.RosterDetailDate.Date 
					&& o.SolvevioUserId == wageRecord.SolvevioUserId && o.SolvevioSiteId == wageRecord.SolvevioSiteId && o.SolvevioLocationId == wageRecord.SolvevioLocationId);

				if (previousWageRecord != null)
				{
					// The incoming record is dropped after its amounts are added; only the first
					// stored instance keeps its other fields.
					previousWageRecord.WageCost += wageRecord.WageCost;
					previousWageRecord.HoursWorked += wageRecord.HoursWorked;
				}
				else
				{
					m_dict[id].Add(wageRecord);
				}
			}
			else
			{
				var newList = new List<ZenWageRecord>();
				newList.Add(wageRecord);
				m_dict.Add(id, newList);
			}
		}

		public void Clear()
		{
			m_dict.Clear();
		}

		/// <summary>
		/// Returns null for an unknown key, not an empty sequence, so callers must check for null.
		/// </summary>
		public IEnumerable<ZenWageRecord> Values(ZenGlobalIdentifier key)
		{
			if (m_dict.ContainsKey(key))
			{
				return m_dict[key];
			}
			return null;
		}

		/// <summary>
		/// A live view of the dictionary's keys: adding a new group or clearing while enumerating
		/// makes the enumeration throw.
		/// </summary>
		public IEnumerable<ZenGlobalIdentifier> Keys
		{
			get
			{
				return m_dict.Keys;
			}
		}
	}
}
