/*
 * Drives a site editor view over areas of type site, region or department. DisplaySite or
 * ChangeSite loads a site and rebuilds the view, then calls SelectArea, which also runs each time
 * the user picks an area. Edits to the payroll code, wage target and revenue streams only raise
 * RequiresSave until Save writes them in one transaction. Revenue site and revenue location
 * choices are written to the area manager at once. m_currentSite holds the loaded site and
 * m_currentArea the selected area within it, and several public methods need SelectArea to have
 * run first.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Forms;

using RENDALOR.Configuration;
using RENDALOR.Database.Core;
using RENDALOR.Security;

using RENDALOR.Common.Extensions;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services.Interfaces;
using Workforce.Views.Interfaces;

namespace Workforce.Views.Presenters
{
    /// <summary>
    /// Owns the view it is given: Dispose disposes it.
    /// </summary>
    public class SiteEditorPresenter : IDisposable
    {
        /// <summary>
        /// Backing field for RequiresSave; written only through that property, so the view is told
        /// of every change.
        /// </summary>
        private bool m_requiresSave;
        private ISiteEditorView m_view;
        private IAreaManager m_areaManager;
        private ISiteTargetReader m_reader;
        private IPayrollInterface m_payrollInterface;
        private IRevenueStreamManager m_revenueManager;
        private IRevenueLocationManager m_revenueLocationManager;
        private IRevenueSiteManager m_revenueSiteManager;
        private IConfiguration m_configuration;

        private SecurityManager m_securityManager;

        /// <summary>
        /// Shared placeholder location added at the top of each department's location list.
        /// </summary>
        static RevenueLocation NullRevenueLocation = new RevenueLocation();

        string m_currentPayrollCode = string.Empty;
        private decimal m_targetValue = 0m;
        private TargetType m_targetType;
        /// <summary>
        /// Target loaded for the selected area; null before loading or after Reset, in which case
        /// Save fetches or creates one.
        /// </summary>
        private SiteTarget m_currentSiteTarget;
        private Area m_currentArea;
        /// <summary>
        /// The loaded site, as opposed to m_currentArea, the area selected inside it; it starts as
        /// a blank Area so ChangeSite can read its Id before any site is loaded.
        /// </summary>
        private Area m_currentSite = new Area();
        /// <summary>
        /// Site limit from configuration, 0 when unset; with 0, CanAddSites is never true because a
        /// count can't be below zero.
        /// </summary>
        private int m_maxSiteCount;
        private Guid m_groupId;

        /// <summary>
        /// Rejects a null for any dependency, then caches the group id and site limit for the
        /// add-site check in DisplaySite.
        /// </summary>
        public SiteEditorPresenter(
            ISiteEditorView view,
            IConfiguration configuration,
            IAreaManager manager,
            ISiteTargetReader siteTargetReader,
            IPayrollInterface payrollInterface,
            IRevenueStreamManager revenueManager,
            IRevenueSiteManager revenueSiteManager,
            IRevenueLocationManager revenueLocationManager,
            SecurityManager securityManager
            )
        {
            if (view == null) throw new ArgumentNullException("view");
            m_view = view;

            if (manager == null) throw new ArgumentNullException("manager");
            m_areaManager = manager;

            if (siteTargetReader == null) throw new ArgumentNullException("siteTargetReader");
            m_reader = siteTargetReader;

            if (payrollInterface == null) throw new ArgumentNullException("payrollInterface");
            m_payrollInterface = payrollInterface;

            if (revenueManager == null) throw new ArgumentNullException("revenueManager");
            m_revenueManager = revenueManager;

            if (configuration == null) throw new ArgumentNullException("configuration");
            m_configuration = configuration;

            if (revenueSiteManager == null) throw new ArgumentNullException("revenueSiteManager");
            m_revenueSiteManager = revenueSiteManager;

            if (revenueLocationManager == null) throw new ArgumentNullException("revenueLocationManager");
            m_revenueLocationManager = revenueLocationManager;

            if (securityManager == null) throw new ArgumentNullException("securityManager");
            m_securityManager = securityManager;

            m_groupId = m_configuration.GetValue<Guid>(SiteSettingConfigSwitches.GroupId);
            m_maxSiteCount = m_configuration.GetInt(SiteSettingConfigSwitches.RegistrationMaxSiteCount, 0);
        }

        /// <summary>
        /// Returns the validator's last error text when the code is rejected, or an empty string
        /// when it is accepted, so callers test for an empty result.
        /// </summary>
        public string ValidateDepartmentCode(string payrollCode)
        {
            if (!m_payrollInterface.Validator.IsValidDepartmentCode(payrollCode))
                return m_payrollInterface.Validator.LastError;
            return string.Empty;
        }

        /// <summary>
        /// Ignores a value equal to the current one, so re-entering the same code doesn't mark the
        /// editor dirty.
        /// </summary>
        public void SetPayrollCode(string newPayrollCode)
        {
            if (newPayrollCode != m_currentPayrollCode)
            {
                m_currentPayrollCode = newPayrollCode;
                m_view.PayrollCode = newPayrollCode;
                RequiresSave = true;
            }
        }

        /// <summary>
        /// For a site, first creates its location code from the description with spaces removed,
        /// cut to 6 characters and upper-cased, e.g. "North Park" becomes "NORTHP". Then, for any
        /// area, it updates the department code from the location of the area's site using that
        /// same code. m_currentArea must be set.
        /// </summary>
        public void GeneratePayrollCode(string areaDescription)
        {
            if (m_currentArea.AreaType == AreaType.Site)
                m_payrollInterface.LocationCodeManager.Create(m_currentArea.Id, areaDescription.Replace(" ", "").Left(6).ToUpperInvariant(), m_currentArea.Description.Left(50));

            Guid locationId = m_payrollInterface.LocationCodeManager.LocationId(m_currentArea.SiteId);
            m_payrollInterface.DepartmentCodeManager.UpdateDepartmentCode(m_currentArea, locationId, areaDescription.Replace(" ", "").Left(6).ToUpperInvariant());
        }


        /// <summary>
        /// Keeps the stored value and switches only the type, which still marks the editor dirty.
        /// </summary>
        public void SetTargetApplication(TargetType targetType)
        {
            SetTargetValue(m_targetValue, targetType);
        }

        /// <summary>
        /// Rounds to two places with the default midpoint-to-even rule, e.g. 12.345 becomes 12.34
        /// and 12.355 becomes 12.36.
        /// </summary>
        public void SetTargetValue(decimal newValue, TargetType targetType)
        {
            m_targetValue = Math.Round(newValue, 2);
            m_targetType = targetType;

            RequiresSave = true;
        }



        /// <summary>
        /// Caches the loaded target for Save. A wage-cost target shows its amount; any other type
        /// shows the stored fraction times 100, e.g. 0.28 shows as 28. With no target the view
        /// shows 0 as a percentage.
        /// </summary>
        private void DisplaySiteTarget(Area area)
        {
            // display the site target if available
            if (area != null)
            {
                SiteTarget target = m_reader.RetrieveSiteTargetForArea(area.Id);
                m_currentSiteTarget = target;

                if (target != null)
                {
                    // & update the target type radio buttons
                    if (target.TargetApplyTypeId == TargetType.WageCost)
                    {
                        m_view.WageCost = target.TargetWageAmount;
                    }
                    else
                    {
                        m_view.WageCost = target.TargetWageCostPercentage * 100m;
                    }

                    m_view.TargetApplicationType = target.TargetApplyTypeId;
                }
                else
                {
                    m_view.WageCost = 0m;
                    m_view.TargetApplicationType = TargetType.Percentage;
                }
            }
        }

        /// <summary>
        /// Sites read the location code and other area types the Code of their department code
        /// record; a null area leaves the view showing an empty code.
        /// </summary>
        private void DisplayPayrollCode(Area area)
        {
            // display the payroll code for the department, if any
            string payrollCode = string.Empty;

            if (area != null)
            {
                if (area.AreaType == AreaType.Site)
                {
                    payrollCode = m_payrollInterface.LocationCodeManager.LocationCode(area.Id);
                }
                else
                {
                    payrollCode = m_payrollInterface.DepartmentCodeManager.DepartmentCode(area.Id).Code;
                }
            }

            m_view.PayrollCode = payrollCode;
        }

        /// <summary>
        /// An area that already has a revenue site shows only that one, selected and locked;
        /// otherwise every revenue site is listed unselected and the choice stays open. Clearing
        /// first keeps repeated calls from stacking entries.
        /// </summary>
        private void PopulateRevenueSite(Area site)
        {
            m_view.ClearRevenueSite();

            if (site != null)
            {
                // if there is a pre existing selection, just add it for display
                if (site.RevenueSite.Id != Guid.Empty)
                {
                    m_view.AddRevenueSite(site.RevenueSite, true);

                    // it can only be changed if creating a new site
                    m_view.IsRevenueSiteReadOnly = true;
                }
                else
                {
                    m_view.IsRevenueSiteReadOnly = false;

                    IEnumerable<RevenueSite> sites = m_revenueSiteManager.RetrieveList();

                    foreach (RevenueSite rs in sites)
                    {
                        m_view.AddRevenueSite(rs, false);
                    }
                }
            }
        }

        /// <summary>
        /// With an empty revenue site id, this only sets the view's revenue-site read-only flag and
        /// lists nothing. Otherwise the placeholder goes first, then the department's current
        /// location if it has one, both flagged as selected, then the manager's list.
        /// </summary>
        private void PopulateRevenueLocation(Guid revenueSiteId, Area area)
        {
            if (revenueSiteId == Guid.Empty)
            {
                m_view.IsRevenueSiteReadOnly = true;
            }
            else
            {
                m_view.IsRevenueSiteReadOnly = false;
                m_view.ClearRevenueLocation();

                IEnumerable<RevenueLocation> locations = m_revenueLocationManager.RetrieveList(revenueSiteId, true);

                // add the null one first
                m_view.AddRevenueLocation(NullRevenueLocation, true);

                // add the selected one if there is one
                if (area.RevenueLocation.Id != Guid.Empty)
                {
                    m_view.AddRevenueLocation(area.RevenueLocation, true);
                }

                foreach (RevenueLocation location in locations)
                {
                    m_view.AddRevenueLocation(location, false);
                }
            }
        }

        /// <summary>
        /// Adds every site of the configured group and flags as selected the one whose id matches
        /// siteId.
        /// </summary>
        private void PopulateSiteFilter(Guid siteId)
        {
            // populate the site filter with all sites
            Collection<Area> sites = m_areaManager.RetrieveSiteList(
                m_configuration.GetValue<Guid>(SiteSettingConfigSwitches.GroupId)
            );

            foreach (Area filteredSite in sites)
            {
                m_view.AddSiteFilter(filteredSite, filteredSite.Id == siteId);
            }
        }

        /// <summary>
        /// Replaces the view's stream list with the streams linked to the area; area must not be
        /// null.
        /// </summary>
        private void DisplayRevenueStreams(Area area)
        {
            // display revenue streams
            m_view.ClearRevenueStreams();

            var revStreams = m_areaManager.RetrieveAreaRevenueStreams(area.Id);

            foreach (RevenueStream rs in revStreams)
            {
                m_view.AddNewRevenueStream(rs);
            }
        }

        #region Public Methods

        /// <summary>
        /// Returns a clone of the selected area, not of m_currentSite.
        /// </summary>
        public Area CurrentSite()
        {
            return (Area)m_currentArea.Clone(); // display the edited version
        }

        /// <summary>
        /// An empty id loads the first site of the group; First throws when the group has no sites.
        /// The view is rebuilt between BeginUpdate and EndUpdate, and EndUpdate runs even if a load
        /// fails.
        /// </summary>
        private void DoChangeSite(Guid siteId)
        {
            if (siteId == Guid.Empty)
            {
                Area firstSite = m_areaManager.RetrieveSiteList(
                    m_configuration.GetValue<Guid>(SiteSettingConfigSwitches.GroupId)
                ).First();
                
                m_currentSite = m_areaManager.RetrieveSite(firstSite.Id);
            }
            else
            {
                m_currentSite = m_areaManager.RetrieveSite(siteId);
            }

            m_view.BeginUpdate();

            try
            {
                m_view.Clear();
                m_view.Setup();

                PopulateRevenueSite(m_currentSite);
                PopulateSiteFilter(m_currentSite.Id);

                // display the initial site details
                m_view.DisplaySite(m_currentSite);

                // SelectArea must run before AddSiteRevenueStream, which reads m_currentArea; here
                // both refer to the loaded site.
                SelectArea(m_currentSite);
                AddSiteRevenueStream();
            }
            finally
            {
                m_view.EndUpdate();
            }
        }


        /// <summary>
        /// Reloads only when the id differs from the loaded site or no site is loaded yet; an empty
        /// id always reloads, falling back to the first site.
        /// </summary>
        public void ChangeSite(Guid siteId)
        {
            if (m_currentSite.Id != siteId ||
                m_currentSite.Id == Guid.Empty)
            {
                DoChangeSite(siteId);
            }
        }


        /// <summary>
        /// Applies only to a selected department. The clone goes to the area in memory, and the
        /// link is written to the area manager at once, outside Save and its transaction.
        /// </summary>
        public void SetRevenueLocation(RevenueLocation revenueLocation)
        {
            // don't have to do anything with the revenue site, as only sites will have one
            // same with revenue streams

            if (m_currentArea != null &&
                revenueLocation != null &&
                m_currentArea.AreaType == AreaType.Department)
            {
                m_currentArea.RevenueLocation = (RevenueLocation)revenueLocation.Clone();
                m_areaManager.SetRevenueLocation(m_currentArea.Id, revenueLocation.Id);
            }
        }

        /// <summary>
        /// Written to the area manager at once. The view then locks the choice, and
        /// PopulateRevenueSite keeps it locked on later displays because the id is no longer empty.
        /// </summary>
        public void SetRevenueSite(RevenueSite revenueSite)
        {
            if (m_currentSite != null && revenueSite != null)
            {
                m_currentSite.RevenueSite = (RevenueSite)revenueSite.Clone();

                // it is then readonly
                m_view.IsRevenueSiteReadOnly = true;

                // this needs to be new -renews the countdown again
                m_areaManager.SetRevenueSite(m_currentSite.Id, revenueSite.Id);
            }
        }


        /// <summary>
        /// Each selection starts clean: the dirty flag and the cached target value and type are
        /// reset before the view is refilled. Sites get the revenue site list, departments get the
        /// locations under the loaded site's revenue site, and other area types get neither. area
        /// must not be null.
        /// </summary>
        public void SelectArea(Area area)
        {
            m_currentArea = area;

            m_view.BeginUpdate();
            RequiresSave = false;
            m_targetType = TargetType.Percentage;
            m_targetValue = 0m;

            try
            {
                m_view.ClearRevenueLocation();
                m_view.ClearRevenueSite();

                // check the site for display the available revenue sites
                if (area.AreaType == AreaType.Site)
                    PopulateRevenueSite(area);
                // departments have a revenue location, that needs a site
                else if (area.AreaType == AreaType.Department)
                    PopulateRevenueLocation(m_currentSite.RevenueSite.Id, area);

                DisplayRevenueStreams(area);
                DisplaySiteTarget(area);
                DisplayPayrollCode(area);

            }
            finally
            {
                m_view.EndUpdate();
            }
        }

        /// <summary>
        /// Reads m_currentArea, so it shows the right root stream only after SelectArea has set the
        /// area.
        /// </summary>
        private void AddSiteRevenueStream()
        {
            RevenueStream rs = m_revenueManager.RetrieveRevenueStreamList(m_currentArea.Id);
            m_view.AddSiteRevenueStream(rs);
        }


        /// <summary>
        /// Runs the whole editing session: state is cleared, the site is loaded, flags and
        /// permissions are set, and the view is displayed. Afterwards state is cleared again, and
        /// the presenter is detached even if something throws.
        /// </summary>
        public void DisplaySite(Guid siteId)
        {
            m_view.AttachPresenter(this);

            try
            {
                Reset();
                ChangeSite(siteId);

                // Manual codes are editable only when the payroll system allows them and reports a
                // nonzero maximum code length.
                m_view.IsPayrollCodeEditable = m_payrollInterface.Identification.AllowManualCodeSetup && m_payrollInterface.Validator.MaximumDepartmentCodeLength != 0;
                m_view.CanAddSites = (m_areaManager.RetrieveSiteCount(m_groupId) < m_maxSiteCount);
                m_view.IsIntegratedToSolvevio = m_configuration.GetBoolean(SiteSettingConfigSwitches.GarlaZaIntegration);

                // security check
                m_view.IsEditEnabled = m_securityManager.HasAccessTo((int)SecurityManager.BusinessFunctions.SiteModelEditSite);
                m_view.IsDeleteEnabled = m_securityManager.HasAccessTo((int)SecurityManager.BusinessFunctions.SiteModelDeleteSite);
                m_view.IsAddEnabled = m_securityManager.HasAccessTo((int)SecurityManager.BusinessFunctions.SiteModelAddSite);

                m_view.Display();

                Reset();
            }
            finally
            {
                m_view.RemovePresenter();
            }
        }

        /// <summary>
        /// Leaves m_currentSite in place, so ChangeSite still compares against the last loaded
        /// site.
        /// </summary>
        private void Reset()
        {
            m_view.Clear();

            m_currentArea = null;
            m_currentPayrollCode = string.Empty;
            m_currentSiteTarget = null;
        }

        public void DisplaySite()
        {
            DisplaySite(Guid.Empty);
        }

        /// <summary>
        /// The target holds the percentage as a fraction, so anything above 1 is refused, e.g. 1.05
        /// from an entry of 105. A null target also fails, without a message.
        /// </summary>
        private bool Verify()
        {
            if (m_currentSiteTarget != null)
            {
                if (m_currentSiteTarget.TargetWageCostPercentage > 1)
                {
                    MessageBox.Show("Wage cost % is above the maximum allowed.\nPlease provide a number, at least 0, at most 100.", @"Invalid Wage Cost Percentage",
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);

                    return false;
                }
            }
            else
                return false;

            return true;
        }


        /// <summary>
        /// New streams get an empty id and RevenuePercent 1, which the limit in
        /// UpdateRevenueStreamPercentage treats as 100%.
        /// </summary>
        public void NewRevenueStream()
        {
            RevenueStream rs = new RevenueStream();
            rs.Id = Guid.Empty;
            rs.RevenuePercent = 1;
            rs.Site.Id = m_currentArea.Id;

            m_view.AddNewRevenueStream(rs);

            RequiresSave = true;
        }

        public void UpdateRevenueStream()
        {
            RequiresSave = true;
        }

        public void RemoveRevenueStream(RevenueStream rs)
        {
            m_view.RemoveRevenueStream(rs);

            RequiresSave = true;
        }

        /// <summary>
        /// Values are fractions, so 10 or more (1000% and up) throws, while 9.99 is accepted. The
        /// stream object is changed in place, and no lower bound is checked.
        /// </summary>
        public void UpdateRevenueStreamPercentage(RevenueStream rs, decimal newPercentage)
        {
            if (newPercentage >= 10)
                throw new InvalidOperationException("Percentage value > 1000%");

            rs.RevenuePercent = newPercentage;

            RequiresSave = true;
        }

        private void AddCostCenter(Area area)
        {
            using (var scope = TransactionScopeBuilder.CreateDefault())
            {
                Guid locationId = m_payrollInterface.LocationCodeManager.LocationId(m_currentArea.SiteId);
                m_payrollInterface.DepartmentCodeManager.UpdateDepartmentCode(m_currentArea, locationId, m_view.PayrollCode);

                scope.Complete();
            }
        }

        /// <summary>
        /// Returns false at once without the delete permission. Regions and sites get a cascade
        /// warning and other types a plain confirmation. After a yes, the area is refused if
        /// employees are linked to it; a site is also refused if any completed roster exists under
        /// its site id, and any other area if one exists for the area itself.
        /// </summary>
        private bool CanDelete()
        {
            // security check
            if (!m_securityManager.HasAccessTo((int)SecurityManager.BusinessFunctions.SiteModelDeleteSite))
                return false;

            bool canDelete = true;

            // is it a site or department?
            if (m_currentArea.AreaType == AreaType.Region ||
                m_currentArea.AreaType == AreaType.Site)
            {
                // warn about cascade deletion
                var response = MessageBox.Show("Deleting a department will delete all child areas!\nAre you sure you want to delete this record?",
                @"Please choose", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);

                if (response == DialogResult.No)
                    canDelete = false;
            }
            else
            {
                var response = MessageBox.Show(@"Are you sure you want to delete this record?",
                @"Please choose", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
                if (response == DialogResult.No)
                    canDelete = false;
            }

            // perform a check for employees linked to this location
            if (canDelete)
            {
                if (m_areaManager.HasEmployeeAreas(m_currentArea.Id))
                {
                    MessageBox.Show(@"There are employees linked to this areas. This area cannot be deleted",
                           "Cannot Delete", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    canDelete = false;
                }
                else if (m_currentArea.AreaType == AreaType.Site)
                {
                    if (m_areaManager.HasCompletedRosterInSite(m_currentArea.SiteId))
                    {
                        MessageBox.Show(@"Complete rosters exist for this site. This site cannot be deleted",
                               "Cannot Delete", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        canDelete = false;
                    }
                }
                else
                {
                    if (m_areaManager.HasCompletedRoster(m_currentArea.Id))
                    {
                        MessageBox.Show(@"Complete rosters exist for this area. This area cannot be deleted",
                               "Cannot Delete", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        canDelete = false;
                    }
                }
            }

            return canDelete;
        }

        private void DeleteArea(Area a)
        {
            m_areaManager.Delete(a.Id);
        }


        /// <summary>
        /// Needs a selected area that passes CanDelete. Inside one transaction, a site's revenue
        /// stream tree is removed first, and then the area itself is deleted.
        /// </summary>
        public void RemoveArea()
        {
            if (m_currentArea != null)
            {
                if (CanDelete())
                {
                    using (var scope = TransactionScopeBuilder.CreateDefault())
                    {
                        if (m_currentArea.AreaType == AreaType.Site)
                        {
                            // delete the revenue stream first (if there is one)
                            RevenueStream rs = m_revenueManager.RetrieveRevenueStreamList(m_currentArea.SiteId);

                            // Grandchildren are deleted before their child, and children before
                            // the root stream.
                            foreach (var childRs in rs.Children)
                            {
                                foreach (var grandChildRs in childRs.Children)
                                {
                                    m_revenueManager.Delete(grandChildRs.Id);
                                }
                                m_revenueManager.Delete(childRs.Id);
                            }
                            m_revenueManager.Delete(rs.Id);
                        }

                        // now delete all the child areas
                        DeleteArea(m_currentArea);

                        scope.Complete();
                    }

                    // Runs after the transaction scope closes. A deleted site is replaced by the
                    // group's first site, and any other area by a reload of its own site.
                    if (m_currentArea.AreaType == AreaType.Site)
                    {
                        // redisplay the site (its off to its first available child)
                        DoChangeSite(Guid.Empty);
                    }
                    else
                    {
                        DoChangeSite(m_currentArea.SiteId);
                    }
                }
            }
        }

        /// <summary>
        /// Copies the view's target into the cached target, checks it with Verify, and then writes
        /// the target, payroll code and revenue stream links in one transaction. Returns false
        /// without writing anything when Verify fails.
        /// </summary>
        public bool Save()
        {
            if (m_currentSiteTarget == null)
            {
                // Whichever object results, its Id is cleared below, so the write further down
                // creates a new target record.
                m_currentSiteTarget = m_reader.RetrieveSiteTargetForArea(m_currentArea.Id) ?? new SiteTarget();

                // set up the new target
                m_currentSiteTarget.Id = Guid.Empty;
                m_currentSiteTarget.AreaId = m_currentArea.Id;
            }

            // if target is entered as a wage amount
            if (m_view.TargetApplicationType == TargetType.WageCost)
            {
                m_currentSiteTarget.TargetWageAmount = m_view.WageCost;
                m_currentSiteTarget.TargetApplyTypeId = m_view.TargetApplicationType;
                m_currentSiteTarget.TargetWageCostPercentage = 0m;
            }
            else
            {
                // if target is entered as a percentage
                m_currentSiteTarget.TargetWageCostPercentage = m_view.WageCost / 100m;
                m_currentSiteTarget.TargetApplyTypeId = m_view.TargetApplicationType;
                m_currentSiteTarget.TargetWageAmount = 0m;
            }

            if (Verify())
            {
                using (var scope = TransactionScopeBuilder.CreateDefault())
                {
                    // persist the site target first
                    if (m_currentSiteTarget.Id == Guid.Empty)
                        m_reader.Create(m_currentSiteTarget);
                    else
                        m_reader.Update(m_currentSiteTarget.Id, m_currentSiteTarget);

                    // add the payroll code depending on whether its a 
                    // site or a department
                    Guid locationId;
                    if (m_currentArea.AreaType == AreaType.Site)
                    {
                        m_payrollInterface.LocationCodeManager.Persist(m_currentArea.Id, m_view.PayrollCode, m_currentArea.Description);
                    }
                    else
                    {
                        locationId = m_payrollInterface.LocationCodeManager.LocationId(m_currentArea.SiteId);
                        m_payrollInterface.DepartmentCodeManager.UpdateDepartmentCode(m_currentArea, locationId, m_view.PayrollCode);
                    }

                    // update selected area's revenue streams
                    m_areaManager.RemoveAreaRevenueStream(m_currentArea.Id);

                    // All links were removed just above. Only streams with a saved id are linked
                    // again; unsaved ones with an empty id are dropped from the view instead.
                    var revStreams = m_view.RevenueStreams;
                    foreach (var rs in revStreams)
                    {
                        if (rs.Id != Guid.Empty)
                        {
                            // add the revenue stream
                            m_areaManager.AddAreaRevenueStream(m_currentArea.Id, rs);
                        }
                        else
                        {
                            m_view.RemoveRevenueStream(rs);
                        }
                    }

                    RequiresSave = false;

                    scope.Complete();
                }

                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Discards unsaved edits by reselecting the current area, which reloads its target, code
        /// and streams from the stores.
        /// </summary>
        public void Cancel()
        {
            RequiresSave = false;
            SelectArea(m_currentArea);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Every change is pushed to the view so its save indicator follows the presenter.
        /// </summary>
        public bool RequiresSave
        {
            get { return m_requiresSave; }
            private set
            {
                m_requiresSave = value;
                m_view.RequiresSave = value;
            }
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Disposes the view passed to the constructor.
        /// </summary>
        public void Dispose()
        {
            this.m_view.Dispose();
        }

        #endregion
    }
}
