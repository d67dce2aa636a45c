/*
 * Builds warning notes for one payroll container and stores them through the system note manager.
 * Each GenerateNotes call rebuilds the generator list from the generators added by callers and
 * from the generators whose configuration switches are on. It collects every note first, then in
 * one transaction it clears the group's non-actioned notes and stores only the new ones that are
 * not already kept. PurgeWarnings removes the notes tied to one switch. Both methods raise
 * NotifyEvent when they finish.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Transactions;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Core.Notes;
using Workforce.LorlaTor.Services.Database;
using Workforce.LorlaTor.Services.Interfaces;
using Workforce.LorlaTor.Services.PayrollEngine;
using RENDALOR.Configuration;
using RENDALOR.Database.Core;
using RENDALOR.Security;
using IConfiguration=RENDALOR.Configuration.IConfiguration;

namespace Workforce.LorlaTor.Services.Notes
{
    public class NoteEngine
    {
        /// <summary>
        /// Working list, cleared and rebuilt by Setup on every GenerateNotes call.
        /// </summary>
        private List<INoteGenerator> m_list = new List<INoteGenerator>();
        /// <summary>
        /// Generators from AddNoteGenerator; Setup does not clear this list, so they stay across
        /// calls.
        /// </summary>
        private List<INoteGenerator> m_addedList = new List<INoteGenerator>();
        private ISystemNoteManager m_noteManager = null;
        private IConfiguration m_config = null;

        public event NotifyHandler NotifyEvent;

        /// <summary>
        /// Only noteManager is checked for null; config is used later by Setup.
        /// </summary>
        public NoteEngine(IConfiguration config, ISystemNoteManager noteManager)
        {
            if (noteManager == null)
                throw new ArgumentNullException("noteManager");

            m_noteManager = noteManager;
            m_config = config;
        }

        private void Setup()
        {
            // Clearing first stops generators from piling up over repeated calls. Added generators
            // run first, then the built-in ones in switch order.
            m_list.Clear();
            m_list.AddRange(m_addedList);

            if (m_config.GetBoolean(SiteSettingConfigSwitches.WarningsActualRevenueNotSpecified, false))
            {
                m_list.Add(new ActualRevenueNoteGenerator());
            }

            if (m_config.GetBoolean(SiteSettingConfigSwitches.WarningsEmployeeRosteredInPenalty, false))
            {
                m_list.Add(new EmployeePaidInPenaltyNoteGenerator());
            }

            if (m_config.GetBoolean(SiteSettingConfigSwitches.WarningsEmployeeScheduledNotAvailable, false))
            {
                m_list.Add(new RosterDetailNoteGenerator());
            }

            if (m_config.GetBoolean(SiteSettingConfigSwitches.WarningsEmployeeRosteredOutsideMaxOrMinHours, false))
            {
                m_list.Add(new EmployeeNoteGenerator());
            }

            if (m_config.GetBoolean(SiteSettingConfigSwitches.WarningSiteTargets))
            {
                m_list.Add(new SiteTargetNoteGenerator(new RevenueDbManager()));
            }
        }

        public int CountActiveWarnings(Guid groupId)
        {
            return m_noteManager.CountUnactionedWarnings(groupId);
        }

        public void GenerateNotes(PayrollContainer container)
        {
            Setup();

            // With no generator enabled, nothing is purged or stored and no event is raised, so
            // the stored notes stay as they are.
            if (m_list.Any())
            {
                // Notes are gathered before the transaction opens, so the generators' work runs
                // outside it.
                List<Note> noteList = new List<Note>();
                foreach (INoteGenerator generator in m_list)
                {
                    IEnumerable<Note> list = generator.GenerateNotes(container);
                    noteList.AddRange(list);
                }

                // The purge and the inserts share one scope, so an exception before Complete also
                // rolls back the purge.
                using (TransactionScope ts = TransactionScopeBuilder.CreateDefault())
                {
                    m_noteManager.PurgeNonActionedRecord(container.GroupId, container.WeekendingDate, container.CostType);

                    // After the purge, the notes that remain are mostly actioned ones. Reading all
                    // actioned types means a regenerated note that equals a kept note is not
                    // created again.
                    IEnumerable<Note> currentList = m_noteManager.RetrieveList(container.GroupId, container.WeekendingDate, ActionedType.All);

                    foreach (Note note in noteList)
                    {
                        // Duplicates are judged by Note.Equals, not by reference.
                        if (!currentList.Any(o => o.Equals(note)))
                            m_noteManager.Create(note);
                    }

                    ts.Complete();
                }                

                // Listeners are told only after the transaction scope has been disposed.
                if (NotifyEvent != null)
                {
                    NotifyEvent(this);
                }
            }
        }

        /// <summary>
        /// Exact string match on the switch name. An unknown switch purges nothing, but NotifyEvent
        /// is still raised.
        /// </summary>
        public void PurgeWarnings(string switchType, Guid groupId)
        {
            if (switchType == SiteSettingConfigSwitches.WarningsActualRevenueNotSpecified)
            {
                m_noteManager.PurgeNotes(groupId, NoteType.ActualRevenueNotSpecified);
            }
            else if (switchType == SiteSettingConfigSwitches.WarningsEmployeeRosteredInPenalty)
            {
                m_noteManager.PurgeNotes(groupId, NoteType.PenaltyPaid);
            }
            else if (switchType == SiteSettingConfigSwitches.WarningsEmployeeRosteredOutsideMaxOrMinHours)
            {
                m_noteManager.PurgeNotes(groupId, NoteType.OverPreferredHours);
                m_noteManager.PurgeNotes(groupId, NoteType.UnderPreferredHours);
            }
            else if (switchType == SiteSettingConfigSwitches.WarningsEmployeeScheduledNotAvailable)
            {
                m_noteManager.PurgeNotes(groupId, NoteType.RosterOverlap);
                m_noteManager.PurgeNotes(groupId, NoteType.LeaveOverlap);
            }
            else if (switchType == SiteSettingConfigSwitches.WarningSiteTargets)
            {
                m_noteManager.PurgeNotes(groupId, NoteType.RosterOverlap);
            }

            if (NotifyEvent != null)
            {
                NotifyEvent(this);
            }
        }

        public void AddNoteGenerator(INoteGenerator generator)
        {
            // There is no duplicate check, so a generator added twice runs twice. It takes effect
            // on the next GenerateNotes call.
            m_addedList.Add(generator);
        }
    }
}
