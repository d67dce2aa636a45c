/*
 * Creates or edits a cost-center area together with its site target, which holds working days,
 * operational minutes and start of day. New and Edit both go through DoEdit. DoEdit builds or
 * retrieves the area, finds its target or derives one from the site's target, fills the view,
 * lists the selectable start hours with AddDays, and then shows the view. While the view is
 * displayed, m_currentArea holds the area so that IsExistingArea can check for duplicate
 * descriptions. On confirmation, Save writes the area, its employee types and its target inside
 * one transaction.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;

using Workforce.Views.Interfaces;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services.Interfaces;
using RENDALOR.Database.Core;
using RENDALOR.Configuration;
using RENDALOR.Security;

namespace Workforce.Views.Presenters
{
    public class CostCenterEditPresenter : IDisposable
    {
        #region Private Members

        private IEmployeeTypeManager m_employeeTypeManager;
        private IAreaManager m_areaManager;
        private ICostCenterEditView m_view;
        private ISiteTargetReader m_reader;
        /// <summary>
        /// Set only while DoEdit runs and cleared in its finally block. IsExistingArea returns
        /// false whenever this field is null.
        /// </summary>
        private Area m_currentArea;
        private IConfiguration m_configuration;
        private SecurityManager m_securityManager;

        #endregion

        #region Constructor

        /// <summary>
        /// Stores the collaborators without null checks and attaches itself to the view at once, so
        /// the view can reach the presenter before New or Edit is called.
        /// </summary>
        public CostCenterEditPresenter(ICostCenterEditView view, IEmployeeTypeManager employeeTypeManager,
            IAreaManager areaManager, ISiteTargetReader siteTargetReader, IConfiguration configuration, SecurityManager securityManager)
        {
            m_employeeTypeManager = employeeTypeManager;
            m_areaManager = areaManager;
            m_reader = siteTargetReader;
            m_configuration = configuration;
            m_securityManager = securityManager;

            m_view = view;
            m_view.AttachPresenter(this);
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Offers one start-of-day choice per hour. The choices begin at the site's start of day
        /// and cover its operational minutes rounded up to whole hours. For example, a site start
        /// of 06:00 with 450 minutes gives 7.5 hours, rounded up to 8, so 06:00 through 13:00 are
        /// added and 14:00 becomes the maximum end time.
        /// </summary>
        private void AddDays(Area area, SiteTarget areaTarget)
        {
            // The range is set by the site's target, not the area's, so the area's choices stay
            // within the site's hours.
            SiteTarget siteTarget = m_reader.RetrieveSiteTargetForArea(area.SiteId);

            //Round up the work hours to the nearest hour so the users can select any time in the
            //site start time.
            int hours = Convert.ToInt32(Math.Ceiling((decimal)siteTarget.OperationalMinutes / 60.0M));

            DateTime startTime = siteTarget.AreaStartOfDay;
            DateTime endTime = siteTarget.AreaStartOfDay.AddHours(hours);
            DateTime currentDateTime = siteTarget.AreaStartOfDay;
            DateTime lastDateTime = siteTarget.AreaStartOfDay.AddHours(hours); ;

            // The maximum end is the site start plus the rounded hours, which is the same instant
            // at which the loop stops.
            m_view.MaximumEndOperationalTime = lastDateTime;

            bool areaTargetAddedInList = false ;
            bool isPrevStartOfDayHourEqualToAreaTargetHour;
            while ((endTime - startTime).TotalMinutes > 0)
            {
                // An hour is flagged when it equals the area target's start hour. Only the first
                // match is flagged, which matters only when the span exceeds 24 hours and clock
                // hours repeat.
                isPrevStartOfDayHourEqualToAreaTargetHour = startTime.Hour == areaTarget.AreaStartOfDay.Hour && !areaTargetAddedInList;
                m_view.AddValidStartOfDayHour(startTime, isPrevStartOfDayHourEqualToAreaTargetHour);

                startTime = startTime.AddHours(1);
                if (isPrevStartOfDayHourEqualToAreaTargetHour)
                    areaTargetAddedInList = true;
            }
        }

        /// <summary>
        /// Reports a duplicate when the site already has an area with the description typed in the
        /// view. A match with a different Id is a clash, while a match with the same Id is the area
        /// itself. For a new area with the empty Id, any match counts as a duplicate.
        /// </summary>
        public bool IsExistingArea()
        {
            if (m_currentArea != null)
            {
                Area area = m_areaManager.Retrieve(m_currentArea.SiteId, m_view.Description);
                if (area != null)
                    return area.Id != m_currentArea.Id;
            }

            return false;
        }

        /// <summary>
        /// Both Area.MinWorkingHours and Area.MaxWorkingHours themselves are accepted. The bounds
        /// are cast to decimal and compared with the view's decimal hours.
        /// </summary>
        public bool IsValidHoursOfOperation()
        {
            decimal hourOfOperation = m_view.HoursOfOperation;

            return hourOfOperation >= (decimal)Area.MinWorkingHours &&
                   hourOfOperation <= (decimal)Area.MaxWorkingHours;
        }

        /// <summary>
        /// All writes happen in one TransactionScope. If any step throws before Complete, disposing
        /// the scope rolls back every area, employee-type and target change made here.
        /// </summary>
        private void Save(Area area, SiteTarget siteTarget)
        {
            using (System.Transactions.TransactionScope transaction = TransactionScopeBuilder.CreateDefault())
            {
                // This suits existing areas. For a new area, area.Id is still the empty Guid at
                // this point, so the link is set again after Create.
                siteTarget.AreaId = area.Id;
                siteTarget.SetIsWorkingOnDayOfWeek(DayOfWeek.Sunday, m_view.IsWorkingOnDayOfWeek(DayOfWeek.Sunday));
                siteTarget.SetIsWorkingOnDayOfWeek(DayOfWeek.Monday, m_view.IsWorkingOnDayOfWeek(DayOfWeek.Monday));
                siteTarget.SetIsWorkingOnDayOfWeek(DayOfWeek.Tuesday, m_view.IsWorkingOnDayOfWeek(DayOfWeek.Tuesday));
                siteTarget.SetIsWorkingOnDayOfWeek(DayOfWeek.Wednesday, m_view.IsWorkingOnDayOfWeek(DayOfWeek.Wednesday));
                siteTarget.SetIsWorkingOnDayOfWeek(DayOfWeek.Thursday, m_view.IsWorkingOnDayOfWeek(DayOfWeek.Thursday));
                siteTarget.SetIsWorkingOnDayOfWeek(DayOfWeek.Friday, m_view.IsWorkingOnDayOfWeek(DayOfWeek.Friday));
                siteTarget.SetIsWorkingOnDayOfWeek(DayOfWeek.Saturday, m_view.IsWorkingOnDayOfWeek(DayOfWeek.Saturday));

                // Hours become whole minutes by truncation: 7.5 gives 450, while 7.99 gives 479.4
                // and stores 479.
                siteTarget.OperationalMinutes = (int)(m_view.HoursOfOperation * 60);
                // The date part is fixed at 1 January 1900 and the minutes at zero, so only
                // StartHour carries information.
                siteTarget.AreaStartOfDay = new DateTime(1900, 01, 01, m_view.StartHour,0, 0);
                // The description and abbreviation pass through StringUtilities.Left with lengths
                // 50 and 6 before they are stored.
                area.Description = StringUtilities.Left(m_view.Description, 50);
                area.Abbreviation = StringUtilities.Left(m_view.Abbreviation, 6);
                area.IsActive = m_view.IsActive;
                // Days of operation are copied from the target after the seven day flags above
                // have been set, so the area matches the view's choices.
                area.DaysOfOperation = siteTarget.DaysOfOperation;
                area.IsSpecificEmployeeType = m_view.IsSpecificEmployeeType;

                // An empty Id marks a new area; New passes Guid.Empty down to this point.
                if (area.Id == Guid.Empty)
                {
                    m_areaManager.Create(area);
                    // Re-reads area.Id after Create so the target is linked to the Id that the
                    // create step leaves on the area, not to the empty Guid.
                    siteTarget.AreaId = area.Id;
                }
                else
                {
                    m_areaManager.Update(area.Id, area);
                }

                Collection<EmployeeType> types = m_view.SelectedEmployeeTypes;
                //remove all from database and then resets the  new dataset.
                m_areaManager.RemoveAreaEmployeeType(area.Id);
                // An empty selection leaves the area with no employee-type links.
                foreach (EmployeeType et in types)
                {
                    m_areaManager.AddAreaEmployeeType(area.Id, et);
                }

                // A target derived from the site's record in DoEdit has had its Id reset to empty.
                // It is therefore created here as a new row instead of overwriting the site's
                // target.
                if (siteTarget.Id == Guid.Empty)
                {
                    m_reader.Create(siteTarget);
                }
                else
                {
                    m_reader.Update(siteTarget.Id, siteTarget);
                }

                transaction.Complete();
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Guid.Empty as the area id sends DoEdit down the new-area branch. The method returns the
        /// saved area, or null when the dialog is cancelled.
        /// </summary>
        public Area New(Guid parentId, Guid siteId)
        {
            return this.DoEdit(Guid.Empty,parentId,siteId);
        }

        /// <summary>
        /// Returns the area only after the view has been confirmed and saved. A cancelled dialog,
        /// or a Retrieve that finds nothing, returns null. Edit rights come from AddArea for new
        /// areas and from UpdateArea otherwise.
        /// </summary>
        private Area DoEdit(Guid areaId, Guid parentId, Guid siteId)
        {
            Area area = null;
            if (areaId == Guid.Empty)
            {
                m_view.IsEditEnabled = m_securityManager.HasAccessTo(FunctionList.AddArea);
                area = new Area(Guid.Empty);
                area.SuperAreaId = parentId;
                area.SiteId = siteId;
                area.IsActive = true;
                // The group id comes from configuration, not from the parent area.
                area.GroupId = m_configuration.GetValue<Guid>(SiteSettingConfigSwitches.GroupId);
            }
            else
            {
                m_view.IsEditEnabled = m_securityManager.HasAccessTo(FunctionList.UpdateArea);
                area = m_areaManager.Retrieve(areaId);
            }

            if (area != null)
            {
                m_currentArea = area;
                try
                {
                    // The type is forced to CostCenter before anything is shown, so an edited area
                    // is saved as a cost center whatever type it had before.
                    area.AreaType = AreaType.CostCenter;
                    SiteTarget areaTarget = m_reader.RetrieveSiteTargetForArea(area.Id);
                    // An area with no target of its own starts from a copy of the site's target,
                    // inheriting its days and hours. The Id is cleared so that Save creates a
                    // separate record. The target type is set to NotApplicableToShortfall and both
                    // wage figures are zeroed.
                    if (areaTarget == null)
                    {
                        areaTarget = m_reader.RetrieveSiteTargetForArea(area.SiteId);
                        areaTarget.Id = Guid.Empty;
                        areaTarget.TargetApplyTypeId = TargetType.NotApplicableToShortfall;
                        areaTarget.TargetWageAmount = 0.0M;
                        areaTarget.TargetWageCostPercentage = 0.0M;
                    }
                    // Read separately from areaTarget so that the site's own days can limit which
                    // days the view allows below.
                    SiteTarget siteTarget = m_reader.RetrieveSiteTargetForArea(area.SiteId);

                    m_view.Abbreviation = area.Abbreviation;
                    m_view.Description = area.Description;
                    m_view.IsActive = area.IsActive;
                    Collection<EmployeeType> types = m_areaManager.RetrieveEmployeeTypes(area.Id);
                    Collection<EmployeeType> availableTypes = m_employeeTypeManager.RetrieveActiveList();  
                    // Every active employee type is listed and checked when the area already links
                    // to it. Types the area links to that are not in the active list are not
                    // shown.
                    foreach (EmployeeType et in availableTypes)
                    {
                        if (CollectionUtilities.Find<EmployeeType>(types, o => o.Id == et.Id) != null)
                        {
                            m_view.AddEmployeeType(et, true);
                        }
                        else
                        {
                            m_view.AddEmployeeType(et, false);
                        }
                    }
                    m_view.IsSpecificEmployeeType = area.IsSpecificEmployeeType;
                    // Minutes are shown as decimal hours; for example, 450 gives 7.5.
                    m_view.HoursOfOperation = (decimal)(areaTarget.OperationalMinutes / 60.0);

                    //day of week for cost center
                    m_view.SetWorkingOnDayOfWeek(DayOfWeek.Sunday, areaTarget.IsWorkingOnDayOfWeek(DayOfWeek.Sunday));
                    m_view.SetWorkingOnDayOfWeek(DayOfWeek.Monday, areaTarget.IsWorkingOnDayOfWeek(DayOfWeek.Monday));
                    m_view.SetWorkingOnDayOfWeek(DayOfWeek.Tuesday, areaTarget.IsWorkingOnDayOfWeek(DayOfWeek.Tuesday));
                    m_view.SetWorkingOnDayOfWeek(DayOfWeek.Wednesday, areaTarget.IsWorkingOnDayOfWeek(DayOfWeek.Wednesday));
                    m_view.SetWorkingOnDayOfWeek(DayOfWeek.Thursday, areaTarget.IsWorkingOnDayOfWeek(DayOfWeek.Thursday));
                    m_view.SetWorkingOnDayOfWeek(DayOfWeek.Friday, areaTarget.IsWorkingOnDayOfWeek(DayOfWeek.Friday));
                    m_view.SetWorkingOnDayOfWeek(DayOfWeek.Saturday, areaTarget.IsWorkingOnDayOfWeek(DayOfWeek.Saturday));

                    if (area.AreaType == AreaType.Shift)
                    {
                        m_view.SetCanWorkOnDayOfWeek(DayOfWeek.Sunday, true);
                        m_view.SetCanWorkOnDayOfWeek(DayOfWeek.Monday, true);
                        m_view.SetCanWorkOnDayOfWeek(DayOfWeek.Tuesday, true);
                        m_view.SetCanWorkOnDayOfWeek(DayOfWeek.Wednesday, true);
                        m_view.SetCanWorkOnDayOfWeek(DayOfWeek.Thursday, true);
                        m_view.SetCanWorkOnDayOfWeek(DayOfWeek.Friday, true);
                        m_view.SetCanWorkOnDayOfWeek(DayOfWeek.Saturday, true);
                    }
                    else
                    {
                        //Enable the day of week for the work hour if its permitted in the site target.
                        m_view.SetCanWorkOnDayOfWeek(DayOfWeek.Sunday, siteTarget.IsWorkingOnDayOfWeek(DayOfWeek.Sunday));
                        m_view.SetCanWorkOnDayOfWeek(DayOfWeek.Monday, siteTarget.IsWorkingOnDayOfWeek(DayOfWeek.Monday));
                        m_view.SetCanWorkOnDayOfWeek(DayOfWeek.Tuesday, siteTarget.IsWorkingOnDayOfWeek(DayOfWeek.Tuesday));
                        m_view.SetCanWorkOnDayOfWeek(DayOfWeek.Wednesday, siteTarget.IsWorkingOnDayOfWeek(DayOfWeek.Wednesday));
                        m_view.SetCanWorkOnDayOfWeek(DayOfWeek.Thursday, siteTarget.IsWorkingOnDayOfWeek(DayOfWeek.Thursday));
                        m_view.SetCanWorkOnDayOfWeek(DayOfWeek.Friday, siteTarget.IsWorkingOnDayOfWeek(DayOfWeek.Friday));
                        m_view.SetCanWorkOnDayOfWeek(DayOfWeek.Saturday, siteTarget.IsWorkingOnDayOfWeek(DayOfWeek.Saturday));
                    }

                    //Add the days for which the current areaTarget for start time would be displayed
                    AddDays(area, areaTarget);
                   

                    // Save receives areaTarget, which is the area's own target or the derived
                    // copy, never the site's target read above.
                    if (m_view.Display())
                    {
                        Save(area, areaTarget);
                        return area;
                    }
                }
                finally
                {
                    // Cleared on every exit, including exceptions, so IsExistingArea stops finding
                    // matches once the dialog ends.
                    m_currentArea = null;
                }
            }

            return null;
        }
        /// <summary>
        /// Passes empty parent and site ids, which DoEdit does not use on the existing-area branch.
        /// </summary>
        public Area Edit(Guid areaId)
        {
            return this.DoEdit(areaId, Guid.Empty, Guid.Empty);
        }
        #endregion

        #region IDisposable Members

        /// <summary>
        /// Disposes the view that was given to the constructor.
        /// </summary>
        public void Dispose()
        {
            m_view.Dispose();
        }

        #endregion
    }
}
