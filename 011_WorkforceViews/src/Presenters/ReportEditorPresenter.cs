/*
 * Drives the report picker. On Display it collects every report type in Workforce.Reports.dll that
 * the current user has access to, then lists those of one category at a time in the view, under a
 * sub-category node where the sub-category is known. It also exposes the week-ending date and the
 * group id.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.IO;
using System.Windows.Forms;
using RENDALOR.Configuration;
using RENDALOR.Security;
using ReportModel;
using Workforce.LorlaTor.Core;
using Workforce.Reports;
using Workforce.Views.Core;
using Workforce.Views.Interfaces;
using Workforce.Views.ReportEditor;

namespace Workforce.Views.Presenters
{
    public class ReportEditorPresenter : IDisposable
    {
        private SecurityManager m_secManager;
        private IConfiguration m_configuration;
        private Collection<ReportCategory> m_categories = new Collection<ReportCategory>();
        private ReportCategory m_searchCat = new ReportCategory();
        private Collection<ReportDetail> m_reports = new Collection<ReportDetail>();
        private DateTime m_weekending;
        private IReportEditorView m_view;

        public ReportEditorPresenter(IReportEditorView view, IConfiguration configuration, SecurityManager securityManager)
        {
            if (view == null)
            {
                throw new ArgumentNullException("view");
            }

            m_secManager = securityManager;
            m_view = view;
            m_configuration = configuration;

            // The auctions setting is read once here; later configuration changes do not reach
            // this instance unless the property is set.
            IsAuctionsEnabled = m_configuration.GetBoolean(SiteSettingConfigSwitches.RegistrationAuctionsEnabled, false);
        }

        /// <summary>
        /// Read from configuration on each access, not cached.
        /// </summary>
        public Guid GroupId
        {
            get
            {
                return m_configuration.GetValue<Guid>(SiteSettingConfigSwitches.GroupId);
            }
        }

        public IReportEditorView View
        {
            get { return m_view; }
        }

        public DateTime Weekending
        {
            get
            {
                return m_weekending;
            }
        }

        private bool m_isAuctionsEnabled;
        public bool IsAuctionsEnabled
        {
            get => m_isAuctionsEnabled;
            set => m_isAuctionsEnabled = value;
        }

        /// <summary>
        /// Keeps the date part only, so a value at 17:30 becomes midnight of that day; Display
        /// stores its argument unchanged.
        /// </summary>
        public void ChangeWeekending(DateTime newWeekending)
        {
            m_weekending = newWeekending.Date;
        }

        /// <summary>
        /// Rebuilds m_reports from scratch. Each ReportAttribute on an exported type adds one entry
        /// if the security manager grants that attribute's security bit, so a type carrying two
        /// attributes can appear twice.
        /// </summary>
        private void LoadCoreReports()
        {
            m_reports.Clear();

            var asm = Assembly.LoadFile(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Workforce.Reports.dll"));
            var types = asm.GetExportedTypes();
            foreach (var type in types)
            {
                var atts = type.GetCustomAttributes(typeof(ReportAttribute), false);
                foreach (var att in atts)
                {
                    var ra = att as ReportAttribute;
                    if (m_secManager.HasAccessTo(ra.SecurityBit))
                        m_reports.Add(new ReportDetail(ra.Guid, ra.CategoryGuid, ra.Description, type, ra.Comment, ra.SubCategoryGuid, ra.Executer));
                }
            }
        }

        /// <summary>
        /// Reloads the reports on every call and opens on the roster category.
        /// </summary>
        public void Display(DateTime weekending)
        {
            m_view.AttachPresenter(this);
            try
            {
                m_weekending = weekending;
                LoadCoreReports();
                DisplayReports(ReportCategories.RosterCategory.Id);
            }
            finally
            {
            }
        }

        public void ChangeCategory(string newCategoryId)
        {
            m_view.ClearReports();
            DisplayReports(newCategoryId);
        }

        public void Search(string searchText)
        {
            m_searchCat = new ReportCategory();
            for (int i = 0; i < m_categories.Count; i++)
            {
                SearchCategory(searchText, m_categories[i]);
            }
        }

        private void SearchCategory(string searchText, ReportCategory cat)
        {
        }

        private void SearchReport(string searchText, ReportCategory cat)
        {
        }

        /// <summary>
        /// Lists the reports of one category, sorted by sub-category id and then name, both
        /// descending. Reports with no sub-category, or with one SubCategoryFromId does not know,
        /// go at the top level. For each other report AddSubCategory is called, and the report goes
        /// under the node it returns.
        /// </summary>
        private void DisplayReports(string categoryId)
        {
            m_view.ClearReports();
            foreach (var report in m_reports.Where(o => o.CategoryId == categoryId).OrderByDescending(o => o.SubCategoryId).ThenByDescending(o => o.Name))
            {
                if (string.IsNullOrEmpty(report.SubCategoryId))
                    m_view.AddReport(null, report);
                else
                {
                    var subCat = SubCategoryFromId(report.SubCategoryId);
                    if (subCat == null)
                        m_view.AddReport(null, report);
                    else
                    {
                        var newSubCategory = m_view.AddSubCategory(null, subCat);
                        m_view.AddReport(newSubCategory, report);
                    }
                }
            }
        }

        /// <summary>
        /// Only the RosterVarianceSubCategory id is recognised; any other id returns null.
        /// </summary>
        private ReportModel.ReportSubCategory SubCategoryFromId(string subCategoryId)
        {
            if (subCategoryId == Workforce.Reports.ReportSubCategories.RosterVarianceSubCategory.Id)
                return Workforce.Reports.ReportSubCategories.RosterVarianceSubCategory;

            return null;
        }

        public void Dispose()
        {
            m_view.Dispose();
        }



    }
}
