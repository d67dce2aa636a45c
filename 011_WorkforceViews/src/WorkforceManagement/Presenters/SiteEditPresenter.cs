/*
 * Runs a dialog that creates or edits a site's name, hours of operation, start of day and working
 * days. New builds a blank active site in the configured group, and Edit loads an existing area.
 * Both go through Display, which fills the view from the area's site target or from defaults,
 * shows it, and on confirmation saves the area and its target in one transaction. m_currentArea is
 * set only while the view is shown, so IsExistingArea gives a real answer only during that time.
 */
using System;
using System.Transactions;

using RENDALOR.Configuration;
using RENDALOR.Database.Core;
using RENDALOR.Security;

using RENDALOR.Common.Extensions;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services.Interfaces;
using Workforce.Views.Interfaces;

namespace WorkforceManagement.Presenters
{
    public class SiteEditPresenter : IDisposable
    {
        private ISiteTargetReader m_siteTargetReader;
        private IAreaManager m_areaManager;
        private IRevenueStreamManager m_revStreamManager;

        private ISiteEditView m_view;
        private IConfiguration m_configuration;
        private Area m_currentArea;

        private SecurityManager m_securityManager;

        public SiteEditPresenter(ISiteEditView view, IAreaManager areaManager,
            ISiteTargetReader siteTargetReader,
            IRevenueStreamManager revenueStreamManager,
            IConfiguration configuration,
            SecurityManager securityManager
            )
        {
            if (view == null) throw new ArgumentNullException("view");
            m_view = view;

            if (areaManager == null) throw new ArgumentNullException("areaManager");
            m_areaManager = areaManager;

            if (siteTargetReader == null) throw new ArgumentNullException("siteTargetReader");
            m_siteTargetReader = siteTargetReader;

            if (revenueStreamManager == null) throw new ArgumentNullException("revenueStreamManager");
            m_revStreamManager = revenueStreamManager;

            if (configuration == null) throw new ArgumentNullException("configuration");
            m_configuration = configuration;

            if (securityManager == null) throw new ArgumentNullException("securityManager");
            m_securityManager = securityManager;
        }

        /// <summary>
        /// True when another area in the same site already uses the description typed in the view;
        /// the area being edited doesn't count, and outside Display the result is always false.
        /// </summary>
        public bool IsExistingArea()
        {
            if (m_currentArea != null)
            {
                Area existingArea = m_areaManager.Retrieve(m_currentArea.SiteId, m_view.Description);

                if (existingArea != null)
                    return existingArea.Id != m_currentArea.Id;
            }

            return false;
        }

        /// <summary>
        /// Both bounds are inclusive and come from Area's limits.
        /// </summary>
        public bool IsValidHoursOfOperation()
        {
            decimal h = m_view.HoursOfOperation;

            return h >= (decimal)Area.MinWorkingHours && h <= (decimal)Area.MaxWorkingHours;
        }

        /// <summary>
        /// Copies the seven day flags, minutes, start hour and description from the view into the
        /// target and area, then writes the area before the target. Hours are truncated to whole
        /// minutes, e.g. 7.75 hours gives 465 and 7.999 gives 479.
        /// </summary>
        private void Save(Area area, SiteTarget siteTarget)
        {
            // setup site working days
            using (TransactionScope scope = TransactionScopeBuilder.CreateDefault())
            {
                siteTarget.AreaId = area.Id;

                siteTarget.SetIsWorkingOnDayOfWeek(DayOfWeek.Sunday, m_view.IsWorkingOnDayOfWeek(DayOfWeek.Sunday));
                siteTarget.SetIsWorkingOnDayOfWeek(DayOfWeek.Monday, m_view.IsWorkingOnDayOfWeek(DayOfWeek.Monday));
                siteTarget.SetIsWorkingOnDayOfWeek(DayOfWeek.Tuesday, m_view.IsWorkingOnDayOfWeek(DayOfWeek.Tuesday));
                siteTarget.SetIsWorkingOnDayOfWeek(DayOfWeek.Wednesday, m_view.IsWorkingOnDayOfWeek(DayOfWeek.Wednesday));
                siteTarget.SetIsWorkingOnDayOfWeek(DayOfWeek.Thursday, m_view.IsWorkingOnDayOfWeek(DayOfWeek.Thursday));
                siteTarget.SetIsWorkingOnDayOfWeek(DayOfWeek.Friday, m_view.IsWorkingOnDayOfWeek(DayOfWeek.Friday));
                siteTarget.SetIsWorkingOnDayOfWeek(DayOfWeek.Saturday, m_view.IsWorkingOnDayOfWeek(DayOfWeek.Saturday));

                siteTarget.OperationalMinutes = (int)(m_view.HoursOfOperation * 60.0m);
                // Only the hour from the view is carried; the date part is fixed at 1 January
                // 1900.
                siteTarget.AreaStartOfDay = new DateTime(1900, 1, 1, m_view.StartHour, 0, 0);
                area.Description = m_view.Description.Left(50);
                area.DaysOfOperation = siteTarget.DaysOfOperation;

                if (area.Id == Guid.Empty)
                {
                    // create the site
                    m_areaManager.Create(area);

                    // Reassigned after Create so the target carries the area's id as it stands
                    // once created.
                    siteTarget.AreaId = area.Id;

                    m_revStreamManager.InitaliseSiteRevenueStreams(area);
                }
                else
                {
                    // update the site
                    m_areaManager.Update(area.Id, area);
                }

                // persist the changes to the child areas before the site target
                // since we don't know if the site is 24hr
                m_siteTargetReader.UpdateHireachy(area.Id, siteTarget);

                // A target with an empty id is created; any other is updated.
                if (siteTarget.Id == Guid.Empty)
                {
                    // update site target creation
                    m_siteTargetReader.Create(siteTarget);
                }
                else
                {
                    // site target update
                    m_siteTargetReader.Update(siteTarget.Id, siteTarget);
                }

                scope.Complete();
            }
        }

        /// <summary>
        /// Lists 24 start-of-day choices an hour apart, from the current start through the 23 hours
        /// after it, e.g. 06:00 to 05:00 the next day. Only the first has the start's hour, so only
        /// it is flagged as selected.
        /// </summary>
        private void AddDays(Area area, SiteTarget siteTarget)
        {
            int iHoursInDay = 23;

            DateTime dCheck = siteTarget.AreaStartOfDay;
            DateTime dAddTime = siteTarget.AreaStartOfDay.AddHours(iHoursInDay);

            while ((dAddTime - dCheck).TotalMinutes >= 0)
            {
                m_view.AddValidStartOfDayHour(dCheck, dCheck.Hour == siteTarget.AreaStartOfDay.Hour);

                dCheck = dCheck.AddHours(1);
            }
        }

        /// <summary>
        /// Builds an unsaved, active site directly under the configured group; its empty id makes
        /// Save create it and makes Display check the add permission.
        /// </summary>
        public Area New()
        {
            Area area = new Area();

            area.IsActive = true;
            area.GroupId = m_configuration.GetValue<Guid>(
                SiteSettingConfigSwitches.GroupId
            );
            area.SuperAreaId = area.GroupId;
            area.AreaType = AreaType.Site;

            area.IsActive = true;

            return Display(area);
        }


        /// <summary>
        /// Returns null without showing anything when Retrieve finds no area.
        /// </summary>
        public Area Edit(Guid areaId)
        {
            Area area = m_areaManager.Retrieve(areaId);
            return Display(area);
        }

        /// <summary>
        /// Returns the saved area when the view is confirmed, or null when it is cancelled or no
        /// area was given.
        /// </summary>
        Area Display(Area area)
        {
            if (area != null)
            {
                m_view.AttachPresenter(this);
                m_currentArea = area;

                try
                {
                    // display the target information
                    SiteTarget siteTarget = m_siteTargetReader.RetrieveSiteTargetForArea(area.Id);

                    // Without a stored target, the view starts from 1440 minutes (24 hours) and a
                    // default day set.
                    if (siteTarget == null)
                    {
                        siteTarget = new SiteTarget();
                        siteTarget.OperationalMinutes = 1440;
                        siteTarget.DaysOfOperation = 127;
                    }

                    m_view.Description = area.Description;
                    // Minutes are shown as decimal hours, e.g. 450 minutes shows as 7.5.
                    m_view.HoursOfOperation = (decimal)(siteTarget.OperationalMinutes / 60.0);

                    m_view.SetWorkingOnDayOfWeek(DayOfWeek.Sunday, siteTarget.IsWorkingOnDayOfWeek(DayOfWeek.Sunday));
                    m_view.SetWorkingOnDayOfWeek(DayOfWeek.Monday, siteTarget.IsWorkingOnDayOfWeek(DayOfWeek.Monday));
                    m_view.SetWorkingOnDayOfWeek(DayOfWeek.Tuesday, siteTarget.IsWorkingOnDayOfWeek(DayOfWeek.Tuesday));
                    m_view.SetWorkingOnDayOfWeek(DayOfWeek.Wednesday, siteTarget.IsWorkingOnDayOfWeek(DayOfWeek.Wednesday));
                    m_view.SetWorkingOnDayOfWeek(DayOfWeek.Thursday, siteTarget.IsWorkingOnDayOfWeek(DayOfWeek.Thursday));
                    m_view.SetWorkingOnDayOfWeek(DayOfWeek.Friday, siteTarget.IsWorkingOnDayOfWeek(DayOfWeek.Friday));
                    m_view.SetWorkingOnDayOfWeek(DayOfWeek.Saturday, siteTarget.IsWorkingOnDayOfWeek(DayOfWeek.Saturday));

                    AddDays(area, siteTarget);

                    // security check
                    if (m_currentArea.Id == Guid.Empty)
                        m_view.IsEditEnabled = m_securityManager.HasAccessTo((int)SecurityManager.BusinessFunctions.SiteModelAddSite);
                    else
                        m_view.IsEditEnabled = m_securityManager.HasAccessTo((int)SecurityManager.BusinessFunctions.SiteModelEditSite);

                    // Only a confirmed view leads to the write; the same target object, defaults
                    // included, is saved.
                    if (m_view.Display())
                    {
                        Save(area, siteTarget);
                        return area;
                    }
                }
                finally
                {
                    // Cleared even on failure, so IsExistingArea no longer matches against this
                    // area.
                    m_currentArea = null;
                    m_view.RemovePresenter();
                }
            }

            return null;
        }

        /// <summary>
        /// Disposes the view passed to the constructor.
        /// </summary>
        public void Dispose()
        {
            this.m_view.Dispose();
        }
    }
}
