/*
 * Shows and edits per-category payroll summary figures and the revenue total for one site, or one
 * of its areas, for a chosen weekending. Display fills the site and area lists and starts at the
 * "<All Areas>" entry, where rows are merged by category and editing is off. ChangeSite,
 * ChangeArea and SetWeekending reload the grid and the revenue. Edited rows collect in modList,
 * and revenue edits set m_changed; before any switch, CheckForSave asks whether to save or discard
 * them. Save writes everything against the pay period for the current weekending, creating that
 * period if needed, and then clears the pending state.
 */
#region Using Directives

using System;
using System.Collections.ObjectModel;
using System.Data;
using System.Data.SqlTypes;
using System.Transactions;

using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services.Interfaces;
using Workforce.Views.Core;
using Workforce.Views.Interfaces;
using RENDALOR.Configuration;
using RENDALOR.Database.Core;

using IsolationLevel=System.Transactions.IsolationLevel;
using System.Linq;

#endregion

namespace Workforce.Views.Presenters
{
    /// <summary>
    /// Presenter to handle display and updates of payroll summary entries
    /// </summary>
    public class PayrollSummaryPresenter : IDisposable
    {
        /// <summary>
        /// Collects summary rows edited in the view; its RequiresSave and UpdatedRecords drive
        /// CheckForSave and Save.
        /// </summary>
        private readonly ModificationList<PayrollSummary> modList = new ModificationList<PayrollSummary>();
        /// <summary>
        /// Shared marker for the whole-site selection, built from an empty Guid and the "&lt;All
        /// Areas&gt;" label; code compares against this one instance to tell it apart from a real
        /// area.
        /// </summary>
        private static readonly Area AllArea = new Area(Guid.Empty, "<All Areas>");

        /// <summary>
        /// Revenue typed by the user; Save writes it only while m_changed is true.
        /// </summary>
        private Decimal m_currentRevenue;
        private IPayrollSummaryView m_view;
        private IPayrollInterface m_payrollManager;
        private IAreaManager m_areaManager;
        private IPayPeriodManager m_payPeriodManager;
        private IEmployeeManager m_employeeManager;
        private IConfiguration m_configuration;
        private Area m_selectedSite = null;
        private Area m_selectedArea = null;
        /// <summary>
        /// Set by SetPayRevenue and cleared after Save or a discard; summary edits are tracked
        /// separately in modList.
        /// </summary>
        private Boolean m_changed = false;
        private RENDALOR.Security.SecurityManager m_securityManager;

        /// <summary>
        /// Initializes a new Presenter
        /// </summary>
        /// <param name="view">Pay Summary View</param>
        /// <param name="payMgr">Pay Interface Manager</param>
        /// <param name="areaMgr">Area Manager</param>
        /// <param name="configuration">Configuration</param>
        /// <param name="payPeriodManager">Pay Period Manager</param>
        /// <param name="employeeManager">EMployee Manager</param>
        /// <param name="securityManager">Security Manager</param>
        public PayrollSummaryPresenter(IPayrollSummaryView view, IPayrollInterface payMgr, IAreaManager areaMgr,
                                       IConfiguration configuration, IPayPeriodManager payPeriodManager, IEmployeeManager employeeManager, RENDALOR.Security.SecurityManager securityManager)
        {
            if (view == null) throw new ArgumentNullException("view");
            if (payMgr == null) throw new ArgumentNullException("payMgr");
            if (areaMgr == null) throw new ArgumentNullException("areaMgr");
            if (configuration == null) throw new ArgumentNullException("configuration");
            if (payPeriodManager == null) throw new ArgumentNullException("payPeriodManager");
            if (securityManager == null) throw new ArgumentNullException("securityManager");

            m_configuration = configuration;
            m_view = view;
            m_payrollManager = payMgr;
            m_areaManager = areaMgr;
            m_payPeriodManager = payPeriodManager;
            m_employeeManager = employeeManager;
            m_securityManager = securityManager;
        }

        /// <summary>
        /// Returns the selected site
        /// </summary>
        public Area Site
        {
            get { return m_selectedSite; }
        }

        /// <summary>
        /// Weekending that CreatePayPeriod uses to find the period to save into.
        /// </summary>
        private DateTime m_weekending;

        /// <summary>
        /// Returns the current weekending
        /// </summary>
        public DateTime Weekending
        {
            get { return m_weekending; }
        }



        /// <summary>
        /// Set the pay revenue
        /// </summary>
        /// <param name="total"></param>
        public void SetPayRevenue(Decimal total)
        {
            // Values above the SqlMoney maximum only raise a warning; the stored revenue and the
            // change flag stay as they were.
            if (total > SqlMoney.MaxValue.ToDecimal())
            {
                m_view.DisplayWarning(String.Format("Exceeds maximum value for this field {0}", SqlMoney.MaxValue),
                                      "Validation Error");
            }
            else
            {
                m_currentRevenue = total;
                m_changed = true;
                // Tells the view there is something to save.
                m_view.RequiresSave = true;
            }
        }

        /// <summary>
        /// Check if data has changed and save if so.
        /// </summary>
        private void CheckForSave()
        {
            if (modList.RequiresSave || m_changed)
            {
                if (m_view.DisplayPrompt("Changes have been made. Do you wish to save them before changing areas?",
                                       "Attention"))
                {
                    // Save also clears modList and m_changed, so the pending state ends up empty
                    // whichever branch runs.
                    Save();
                }
                else
                {
                    // Discarding drops the edits without touching the database.
                    modList.Clear();
                    m_changed = false;
                }
            }
        }

        /// <summary>
        /// Change Site
        /// </summary>
        /// <param name="site"></param>
        public void ChangeSite(Area site)
        {
            // A null site is ignored.
            if (site != null)
            {
                m_view.BeginUpdate();
                try
                {
                    // Pending edits are settled while the old site is still selected, so Save
                    // writes them to the old selection.
                    CheckForSave();
                    m_selectedSite = site;
                    m_view.SelectSite(site);

                    m_view.ClearAreas();

                    // Refills the area list for the new site, then selects the whole-site entry,
                    // which reloads the grid and revenue.
                    SetupAreaCombo();
                    ChangeArea(AllArea);
                }
                finally
                {
                    m_view.EndUpdate();
                }
            }
        }

        /// <summary>
        /// Change Area 
        /// </summary>
        /// <param name="area"></param>
        public void ChangeArea(Area area)
        {
            if (area != null)
            {
                m_view.BeginUpdate();
                try
                {
                    CheckForSave();
                    // m_selectedSite must already be set here. When the area belongs to another
                    // site, that site is loaded and selected first, and then the requested area
                    // replaces the whole-site entry that ChangeSite picked.
                    if (area.SiteId != m_selectedSite.Id)
                    {
                        ChangeSite(m_areaManager.Retrieve(area.SiteId));
                    }
                    m_selectedArea = area;
                    m_view.SelectArea(area);

                    m_view.ClearGrid();
                    RetrievePaySummary();
                    DisplayRevenueTotal();
                    // Editing is allowed only for users with the payroll-summary edit right and
                    // only on a single area; the merged whole-site rows stay read-only.
                    m_view.IsEditingEnabled = m_securityManager.HasAccessTo(SecurityFlag.PayrollSummaryEdit) && area != AllArea;

                }
                finally
                {
                    m_view.EndUpdate();
                }
            }
        }

        /// <summary>
        /// Set a new weekending date and load pay values for this date
        /// </summary>
        /// <param name="value"></param>
        public void SetWeekending(DateTime value)
        {
            // The prompt comes before the date changes, so a save goes into the old weekending's
            // pay period.
            CheckForSave();
            m_weekending = value;
            m_view.BeginUpdate();
            // The reload reads the date from the view's CurrentDate, not from this field.
            m_view.ClearGrid();
            RetrievePaySummary();
            DisplayRevenueTotal();
            m_view.EndUpdate();
        }

        public int StartDayOfWeek
        {
            // Read from configuration on every access.
            get { return m_configuration.GetInt(SiteSettingConfigSwitches.StartDayOfWeek); }
        }


        /// <summary>
        /// Display the pay handler
        /// </summary>
        public void Display(Area site, DateTime weekending)
        {
            m_view.AttachPresenter(this);
            try
            {
                m_view.BeginUpdate();
                // Keeps the result of site.Clone() rather than the passed instance.
                m_selectedSite = site.Clone() as Area;
                m_weekending = weekending;
                // Fills both lists and loads the summary and revenue, with the area starting at
                // the whole-site entry.
                SetupView(weekending);
                // The grid starts read-only, to match the whole-site selection.
                m_view.IsEditingEnabled = false;
                m_view.EndUpdate();
                m_view.Display();
            }
            finally
            {
                // Detaches in the finally block even if the display throws.
                m_view.DetachPresenter();
            }
        }

        /// <summary>
        /// Retrieve the pay summary from database
        /// </summary>
        public void RetrievePaySummary()
        {
            var result = new Collection<PayrollSummary>();

            // With no area, or the whole-site entry, the site-wide list is merged by category;
            // otherwise the area's rows are shown as returned.
            if (m_selectedArea == null || m_selectedArea == AllArea)
            {
                if (m_selectedSite != null)
                {
                    Collection<PayrollSummary> paySumList = m_payrollManager.PaySummaryManager.RetrieveList(m_selectedSite.GroupId, m_view.CurrentDate, m_selectedSite);
                    // Groups by category Id and sums the four figures; for example, two rows of
                    // one category with actual hours 3 and 5 become a single row with 8.
                    var rpt = from i in paySumList
                              group i by i.Category.Id into cat
                              select
                                  new
                                      {
                                          Category =
                                          paySumList.Where(p => p.Category.Id == cat.Key).Select(p => p.Category).First(),
                                          CalculatedHours =
                                          paySumList.Where(p => p.Category.Id == cat.Key).Select(
                                              p => p.CalculatedHours).Sum(),
                                          CalculatedAmount =
                                          paySumList.Where(p => p.Category.Id == cat.Key).Select(
                                              p => p.CalculatedAmount).Sum(),
                                          ActualHours =
                                          paySumList.Where(p => p.Category.Id == cat.Key).Select(
                                              p => p.ActualHours).Sum(),
                                          ActualAmount =
                                          paySumList.Where(p => p.Category.Id == cat.Key).Select(
                                              p => p.ActualAmount).Sum(),
                                          IsProductiveHours =
                                          paySumList.Where(p => p.Category.Id == cat.Key).Select(
                                              p => p.Category.IsProductiveHours).First()
                                      };
                    foreach (var cat in rpt)
                    {
                        var newGroup = new PayrollSummary();
                        newGroup.ActualAmount = cat.ActualAmount;
                        newGroup.ActualHours = cat.ActualHours;
                        newGroup.CalculatedHours = cat.CalculatedHours;
                        newGroup.CalculatedAmount = cat.CalculatedAmount;
                        // The category comes from the first row of the group and is cloned into
                        // the new row.
                        newGroup.Category = cat.Category.Clone() as PayItemCategory;
                        result.Add(newGroup);
                    }

                    m_view.AddPayrollSummary(result);
                }
                else
                {
                    // Reached when neither an area nor a site is selected.
                    throw new ArgumentNullException("Invalid site selection");
                }
            }
            else
            {
                var paySumList = m_payrollManager.PaySummaryManager.RetrieveList(m_selectedArea.GroupId, m_view.CurrentDate, m_selectedArea);
                m_view.AddPayrollSummary(paySumList);
            }

        }


        /// <summary>
        /// Setup the default view, display pay areas and sites
        /// </summary>
        private void SetupView(DateTime weekending)
        {
            // Set first, because summary and revenue retrieval read the date from the view.
            m_view.CurrentDate = weekending;

            SetupSiteCombo();
            SetupAreaCombo();
            RetrievePaySummary();
            DisplayRevenueTotal();
            // Freshly loaded data starts with nothing to save.
            m_view.RequiresSave = false;
        }

        /// <summary>
        /// Display the revenue for the weekending
        /// </summary>
        private void DisplayRevenueTotal()
        {
            PayRevenue revenue = null;
            // Revenue comes from the area when one is chosen, otherwise from the site, so
            // m_selectedSite must be set in that case.
            if (m_selectedArea != null && m_selectedArea != AllArea)
            {
                revenue = m_payrollManager.RevenueManager.RetrieveRevenueForArea(m_selectedArea.GroupId, m_view.CurrentDate, m_selectedArea);
            }
            else
            {
                revenue = m_payrollManager.RevenueManager.RetrieveRevenueForArea(m_selectedSite.GroupId, m_view.CurrentDate, m_selectedSite);
            }
            // Reset to zero first, so a missing revenue record shows 0 rather than the previous
            // total.
            m_view.RevenueTotal = 0;
            if (revenue != null)
            {
                m_view.RevenueTotal = revenue.Revenue;

            }
        }

        /// <summary>
        /// Load the site list
        /// </summary>
        private void SetupSiteCombo()
        {
            Guid groupId = m_configuration.GetValue<Guid>(SiteSettingConfigSwitches.GroupId);
            Collection<Area> SITES = m_areaManager.RetrieveSiteList(groupId);

            foreach (var site in SITES)
            {
                // With no site chosen yet, the first site returned becomes the selection and is
                // marked as selected.
                if (m_selectedSite == null)
                    m_selectedSite = site;
                m_view.AddSite(site, (site.Id == m_selectedSite.Id));
            }
        }

        /// <summary>
        /// Loads the area combo
        /// </summary>
        private void SetupAreaCombo()
        {
            // Falls back to the whole-site entry only when no area has been chosen.
            if (m_selectedArea == null)
                m_selectedArea = AllArea;

            // The whole-site entry is always added first and marked selected; the site's active
            // areas follow, unselected.
            m_view.AddArea(AllArea, true);
            if (m_selectedSite != null)
            {
                Collection<Area> Areas = m_areaManager.RetrieveActiveAreaList(m_selectedSite.Id);
                foreach (var area in Areas)
                {
                    m_view.AddArea(area, false);
                }
            }
        }

        /// <summary>
        /// Retrieves the hierarcy of the sites and the areas. 
        /// </summary>
        /// <returns></returns>
        public Collection<Area> RetrieveHierachy()
        {
            // Uses the configured group Id.
            return m_areaManager.RetrieveHierachy(m_configuration.GetValue<Guid>(SiteSettingConfigSwitches.GroupId));
        }

        public Area RetrieveArea(Guid AreaId)
        {
            return m_areaManager.Retrieve(AreaId);
        }

        /// <summary>
        /// Retrieves the active areas for a site.
        /// </summary>
        /// <param name="siteId"></param>
        /// <returns></returns>
        public Collection<Area> RetrieveActiveAreaList(Guid siteId)
        {
            return m_areaManager.RetrieveActiveAreaList(siteId);
        }

        /// <summary>
        /// Handle changes raised from the view
        /// </summary>
        public void ChangedSummary(PayrollSummary summary)
        {
            // Records the edited row for the next Save; nothing is written yet.
            modList.Update(summary);
        }

        /// <summary>
        /// Create or Return Period ending for weekending
        /// </summary>
        /// <returns></returns>
        private PayPeriod CreatePayPeriod()
        {
            Guid groupId = m_configuration.GetValue<Guid>(SiteSettingConfigSwitches.GroupId);
            // Looks up the period by the Weekending field; if none exists, a new one is created
            // with the view's CurrentDate and stored before use.
            PayPeriod periodEnding = m_payPeriodManager.Retrieve(Weekending, groupId);
            if (periodEnding == null)
            {
                periodEnding = new PayPeriod();
                periodEnding.Weekending = m_view.CurrentDate;
                periodEnding.GroupId = groupId;
                m_payPeriodManager.Create(periodEnding);
            }

            return periodEnding;
        }


        /// <summary>
        /// Save modified PaySummary items
        /// </summary>
        public void Save()
        {
            // Period creation, row writes and revenue writes run inside one scope; Complete is
            // called only after all of them succeed, and if an exception escapes, the clearing
            // after the block does not run.
            using (var scope = TransactionScopeBuilder.CreateDefault())
            {
                PayPeriod period = CreatePayPeriod();

                Guid groupId = m_configuration.GetValue<Guid>(SiteSettingConfigSwitches.GroupId);

                foreach (var sum in modList.UpdatedRecords)
                {
                    // Rows without a period Id are new: each is inserted with this period's Id
                    // unless all four figures are zero. Rows that already have a period Id are
                    // updated.
                    if (sum.PeriodEndingId == Guid.Empty)
                    {
                        if (!CheckBlankRecord(sum))
                        {
                            sum.PeriodEndingId = period.Id;
                            m_payrollManager.PaySummaryManager.Insert(sum);
                        }
                    }
                    else
                    {
                        m_payrollManager.PaySummaryManager.Update(sum);
                    }
                }
                if (m_changed)
                {
                    Decimal currentValue = 0;
                    // Revenue already stored for the area in this period, or 0 when there is none,
                    // is the base for the difference.
                    PayRevenue revenue = m_payrollManager.RevenueManager.RetrieveRevenueForArea(m_selectedArea, period.Id);

                    if (revenue != null)
                        currentValue = revenue.Revenue;

                    // Difference between the new and stored revenue; for example, stored 100 and
                    // entered 150 give 50.
                    Decimal adjustValue = m_currentRevenue - currentValue;

                    PayRevenue revenues = new PayRevenue();
                    revenues.AreaId = m_selectedArea.Id;
                    revenues.PeriodEndingId = period.Id;
                    revenues.Revenue = m_currentRevenue;
                    // A new revenue row is inserted with the full entered value, not the
                    // difference.
                    m_payrollManager.RevenueManager.Insert(revenues);

                    // When the selected area is not the site itself, the site's revenue is
                    // adjusted by the difference so the site total follows the change.
                    if (m_selectedArea.Id != m_selectedArea.SiteId)
                        m_payrollManager.RevenueManager.AdjustRevenue(m_selectedSite, period, adjustValue);
                }
                scope.Complete();
            }
            // Reached only when the scope ends without an exception; then the edits, the save flag
            // and the change flag are cleared.
            modList.Clear();
            m_view.RequiresSave = false;
            m_changed = false;
        }

        private Boolean CheckBlankRecord(PayrollSummary sum)
        {
            // True when calculated and actual hours and amounts are all zero; Save skips such new
            // rows.
            return sum.CalculatedHours == 0 && sum.CalculatedAmount == 0 &&
                   sum.ActualAmount == 0 && sum.ActualHours == 0;
        }


        /// <summary>
        /// Reload the pay revenue
        /// </summary>
        public void ReloadRevenue()
        {
            // Pending edits are settled before revenue is reloaded for the site.
            CheckForSave();
            if (m_selectedSite != null)
            {
                // Uses only the date part of the view's date.
                m_payrollManager.ReloadPayRevenue(m_selectedSite.Id, m_view.CurrentDate.Date);
                m_view.BeginUpdate();
                DisplayRevenueTotal();
                m_view.EndUpdate();
            }
        }

        /// <summary>
        /// Regenerates the pay summary for the current date and reloads it.
        /// </summary>
        public void ReloadPayrollSummary()
        {
            Guid groupId = m_configuration.GetValue<Guid>(SiteSettingConfigSwitches.GroupId);

            // Employee codes are generated before the summary is rebuilt for the group.
            m_payrollManager.GenerateEmployeeCodes(groupId);

            m_payrollManager.CreatePayrollSummary(m_view.CurrentDate.Date, groupId);
            // Reloads through SetWeekending, which also prompts for unsaved edits and refreshes
            // the grid and revenue.
            SetWeekending(m_view.CurrentDate.Date);
        }

        public void Dispose()
        {
            // Disposing the presenter also disposes its view.
            m_view.Dispose();
        }
    }
}
