using System;
using System.Collections.Generic;
using System.Text;
using Workforce.Views.Interfaces;
using ReportModel;
using Workforce.LorlaTor.Core;
using System.Collections.ObjectModel;
using Workforce.LorlaTor.Services;
using RENDALOR.Configuration;
using System.Linq;
using Workforce.LorlaTor.Services.Interfaces;
using DefaultParameters = Workforce.Reports.Core.DefaultParameters;

namespace Workforce.Views.Presenters
{

    /// <summary>
    /// Presenter for the ReportParameterView.
    /// </summary>
    public class ReportParameterPresenter : IDisposable
    {

        #region Constructor

        /// <summary>
        /// Constructor which initializes the ReportParameterView and 
        /// the ReportInfoView objects.
        /// </summary>
        /// <param name="view">Object that implements the ReportParameterView.</param>
        /// <param name="currentUser"> </param>
        /// <param name="infoView">Object that implements the ReportInfoView.</param>
        /// <param name="configuration"></param>
        /// <exception cref="ArgumentNullException">
        /// Thrown when <paramref name="view"/> 
        /// is null.
        /// </exception>
        /// <exception cref="ArgumentNullException">
        /// Thrown when <paramref name="infoView"/> 
        /// is null.
        /// </exception>
        public ReportParameterPresenter(IReportParameterView view, SecurityUser currentUser, IReportInfoView infoView, IConfiguration configuration,
            IAreaManager areaManager, IRosterManager rosterManager)
        {
            if (view == null)
            {
                throw new ArgumentNullException("view");
            }

            m_view = view;

            if (infoView == null)
            {
                throw new ArgumentNullException("infoView");
            }

            m_infoView = infoView;
            m_rosterManager = rosterManager;
            m_areaManager = areaManager;
            m_configuration = configuration;
            m_userId = currentUser.Id;
        }

        #endregion Constructor

        #region Properties

        /// <summary>
        /// This is out Day of the start of the week
        /// </summary>
        public DayOfWeek StartDayOfWeek
        {
            get { return m_configuration.GetValue<DayOfWeek>(SiteSettingConfigSwitches.StartDayOfWeek); }
        }

        #endregion Properties

        #region Pulbic Methods

        /// <summary>
        /// Sets a value for the parameter.
        /// Any paramters added can then be passed to the specified
        /// placeholders.
        /// </summary>
        /// <param name="name">Name of the parameter to store.</param>
        /// <param name="value">Value of the parameter to store.</param>
        public void SetFilterParam(string name, object value)
        {
            m_filterParams.SetParameter(name, value);
        }

        #endregion Pulbic Methods

        #region Private Methods

        /// <summary>
        /// Adds the sites to the view.
        /// </summary>
        private void AddSites()
        {
            Collection<Area> siteList = m_areaManager.RetrieveSiteList(m_groupId);
            foreach (Area site in siteList)
            {
                if (m_site == null) m_site = site;
                m_view.AddSite(site, m_site.Id == site.Id);
            }
        }

        /// <summary>
        /// Adds the templates to the view.
        /// </summary>
        private void AddTemplateRosters()
        {
            if (!m_templatesAdded)
            {
                int numberOfTemplates = m_configuration.GetInt(SiteSettingConfigSwitches.StandardWorkingWeekCount, 4);
                for (int number = 1; number <= numberOfTemplates; number++)
                {
                    this.m_view.AddTemplateRoster(number, number == m_templateWeekNumber);
                }
                m_templatesAdded = true;
            }
        }

        /// <summary>
        /// Changes the site for the filter result.
        /// </summary>
        /// <param name="site"></param>
        public void ChangeSite(Area site)
        {
            if (site != null)
            {
                m_site = site;
                if (m_lastFilter != null) ExecuteFilter(m_lastFilter);
            }
        }

        /// <summary>
        /// Handles filter by all.
        /// </summary>
        /// <param name="value"></param>
        public void SetIsFilteredByAll(bool value)
        {
            m_view.IsFilterSelectionEnabled = !value;
            m_view.Explanation = GenerateExplanation();
        }

        /// <summary>
        /// Handles subfilter by all.
        /// </summary>
        /// <param name="value"></param>
        public void SetIsSubFilteredByAll(bool value)
        {
            m_view.IsSubFilterSelectionEnabled = !value;
        }

        private string GenerateExplanation()
        {
            return GenerateExplanation(false);
        }

        /// <summary>
        /// Generates the explanation
        /// </summary>
        /// <param name="forReport">True if we are creating an explanation for the filters on the report; False for showing the explanation on the view</param>
        /// <returns></returns>
        private string GenerateExplanation(Boolean forReport)
        {
            StringBuilder explanation = new StringBuilder();
            if (m_lastFilter != null)
            {
                if (forReport)
                {
                    if (m_currentFilterDescription.Any())
                    {
                        explanation.AppendFormat("For {0}: {1} ", m_lastFilter.Name, string.Join("; ", m_currentFilterDescription.ToList().ToArray())).AppendLine();
                    }
                    else
                    {
                        explanation.AppendFormat("For ALL {0} ", m_lastFilter.Name).AppendLine();
                    }                                        
                }
                else explanation.AppendFormat("For {0} {1}", m_view.IsFilterSelectionEnabled ? "selected" : "ALL", m_lastFilter.Name).AppendLine();
            }
            switch (m_currentReportPeriod)
                {
                    case DatePeriodType.DateRange:
                        explanation.AppendFormat("For date range: {0} to {1}", m_rangeBegin.ToShortDateString(), m_rangeEnd.ToShortDateString()).AppendLine();
                        break;
                    case DatePeriodType.Template:
                        explanation.AppendFormat("For Standard Working Week: {0}", m_templateWeekNumber).AppendLine();
                        break;
                    case DatePeriodType.Day:
                        explanation.AppendFormat("For day: {0}", m_rangeBegin.ToShortDateString()).AppendLine();
                        break;
                    case DatePeriodType.Weekending:
                        explanation.AppendFormat("For Week Ending: {0}", m_rangeBegin.ToShortDateString()).AppendLine();
                        break;
                }
            if (!string.IsNullOrEmpty(m_sortCaption))
            {
                explanation.AppendFormat("Sort by {0}", m_sortCaption);
            }            
            return explanation.ToString();
        }

        /// <summary>
        /// Displays the Report Parameter page and allows the user to specify the
        /// required parameters given the particular filter they selected.
        /// </summary>
        /// <param name="report">The report</param>
        /// <returns>True if successful, otherwise false.</returns>
        public bool Display(Report report)
        {
            int templateWeekNumber = 0;
            if (report == null) throw new ArgumentNullException("report");

            m_report = report;
            m_site = m_areaManager.Retrieve(m_report.ReportParameters.GetValue<Guid>(DefaultParameters.SiteId));

            DatePeriodType periodType = DatePeriodType.Weekending;
            DateTime rangeStart = DateTime.Now;
            DateTime rangeEnd = DateTime.Now;
            if (report.ReportParameters.IsDefined(DefaultParameters.TemplateWeekNumber))
            {
                periodType = DatePeriodType.Template;
                templateWeekNumber = report.ReportParameters.GetValue<int>(DefaultParameters.TemplateWeekNumber);
            }
            else if (report.ReportParameters.IsDefined(DefaultParameters.RangeBegin))
            {
                periodType = DatePeriodType.DateRange;
                rangeStart = report.ReportParameters.GetValue<DateTime>(DefaultParameters.RangeBegin);
                rangeEnd = report.ReportParameters.GetValue<DateTime>(DefaultParameters.RangeEnd);
            }
            else if (report.ReportParameters.IsDefined(DefaultParameters.OnDate))
            {
                periodType = DatePeriodType.Day;
                rangeStart = report.ReportParameters.GetValue<DateTime>(DefaultParameters.OnDate);
                rangeEnd = rangeStart;
            }
            else if (report.ReportParameters.IsDefined(DefaultParameters.Weekending))
            {
                periodType = DatePeriodType.Weekending;
                rangeStart = report.ReportParameters.GetValue<DateTime>(DefaultParameters.Weekending);
                rangeEnd = rangeStart;
            }

            return this.Display(report.ReportParameters.GetValue<Guid>(DefaultParameters.GroupId), 
                                m_site, periodType, rangeStart, rangeEnd, templateWeekNumber, report);
        }

        /// <summary>
        /// Displays the Report Parameter page and allows the user to specify the
        /// required parameters given the particular filter they selected.
        /// </summary>
        /// <param name="groupId">The group id.</param>
        /// <param name="site">the site.</param>
        /// <param name="weekending">The date to display.</param>
        /// <param name="report"></param>
        /// <returns>True if successful, otherwise false.</returns>
        public bool Display(Guid groupId, Area site, DateTime weekending, Report report)
        {
            if (report == null) throw new ArgumentNullException("report");
            return Display(groupId, site, DatePeriodType.Weekending, weekending, weekending, 1,report);
        }
        
        /// <summary>
        /// Displays the Report Parameter page and allows the user to specify the
        /// required parameters given the particular filter they selected.
        /// </summary>
        /// <param name="groupId">The group id.</param>
        /// <param name="site">the site.</param>
        /// <param name="periodType">date type: week, day  </param>
        /// <param name="rangeBegin">The date  to display.</param>
        /// <param name="rangeEnd">upper date in a range</param>
        /// <param name="templateWeekNumber"></param>
        /// <param name="report">report</param>
        /// <returns>True if successful, otherwise false.</returns>
        public bool Display(Guid groupId, Area site, DatePeriodType periodType, DateTime rangeBegin,
            DateTime rangeEnd, int templateWeekNumber, Report report)
        {
            if (report == null) throw new ArgumentNullException("report");

            m_view.AttachPresenter(this);

            m_report = report;
            try
            {
                m_view.BeginUpdate(); // lets stop showing updated results until
                // all processing is done

                if (site != null) m_site = (Area)site.Clone(); else m_site = null;
                m_groupId = groupId;
                AddSites();

                // parameters are set
                m_view.IsWeekending = periodType == DatePeriodType.Weekending;
                SetRangeStart(rangeBegin);
                SetRangeEnd(rangeEnd);
                SetTemplateWeekNumber(templateWeekNumber);

                m_view.Title = string.Format("Specify Report Criteria for '{0}'", m_report.ReportTitle);

                // Now we are ready to set all of our default parameters
                m_report.ReportParameters.SetParameter(DefaultParameters.GroupId, groupId);
                m_report.ReportParameters.SetParameter(DefaultParameters.UserId, m_userId);

                m_view.IsFilterSelectionEnabled = false;
                m_view.IsSubFilterSelectionEnabled = false;

                ChangePeriodType(periodType);

                // Now we know what period types are allowable by the report
                if (!m_report.PeriodTypes.Any())
                {
                    m_view.IsDateSelectionVisible = false;
                }
                else
                {
                    m_view.IsDateSelectionVisible = true;

                    // if we don't have any, make sure that we are not trying to select a filter that does not
                    // exist.
                    if (!m_report.PeriodTypes.Any(o => o == m_currentReportPeriod))
                    {
                        ChangePeriodType(m_report.PeriodTypes.First());
                    }

                    foreach (DatePeriodType relType in m_report.PeriodTypes)
                    {
                        this.m_view.AddDatePeriodType(relType, relType == m_currentReportPeriod);
                    }
                }
                
                // Add the available sort fields
                if (m_report.SortBy.SortFields.Any())
                {
                    foreach (SortField field in m_report.SortBy.SortFields)
                    {
                        if (field.IsSelected)
                        {
                            m_sortfield = field.Name;
                            m_sortCaption = field.Caption;
                        }                                      
                        m_view.AddSortField(field);
                    }
                }

                foreach (IReportFilter f in m_report.Filters)
                {
                    m_view.AddFilter(f, m_report.ReportParameters.IsDefined(f.ParameterName));
                }

                foreach (IReportFilter f in m_report.SubFilters)
                {
                    m_view.AddSubFilter(f, m_report.ReportParameters.IsDefined(f.ParameterName));
                }

                int id = 0;
                foreach (CustomReportOption opt in m_report.Options)
                {
                    m_view.AddOption(id++, opt);
                }

                // Do we have anything selected ?
                IReportFilter selectedFilter = m_view.SelectedFilter;
                if (selectedFilter != null)
                {
                    ExecuteFilter(selectedFilter);
                }

                m_view.Explanation = GenerateExplanation();

                IReportFilter selectedSubFilter = m_view.SelectedSubFilter;
                if (selectedSubFilter != null)
                {
                    ExecuteSubFilter(selectedSubFilter);
                }

                m_view.EndUpdate(); // now we can start showing everything
                if (m_view.Display())
                {
                    // Now we need to take whatever the user has selected and add it to the report object
                    // so that the reports interpreted after execution distraction layer may react
                    // to the parameters. We also need to normalize the parameters into semantically
                    // understandable values.
                    PrepareforExecution();
                    return true;
                }
                else return false;
            }
            finally
            {
                m_view.RemovePresenter();
                m_report = null;
            }
        }

        /// <summary>
        /// Executes the subfilter.
        /// </summary>
        /// <param name="filter">The filter.</param>
        public void ExecuteSubFilter(IReportFilter filter)
        {
            m_lastSubFilter = filter;

            SetFilterParam(DefaultParameters.GroupId, m_groupId);
            SetFilterParam(DefaultParameters.UserId, m_userId);
            SetFilterParam(DefaultParameters.SiteId, m_site.Id);

            if (m_currentReportPeriod == DatePeriodType.Template)
                SetFilterParam(DefaultParameters.TemplateWeekNumber, m_templateWeekNumber);
            else
                SetFilterParam(DefaultParameters.TemplateWeekNumber, 0);

            m_view.ClearSubFilterResults();
            IEnumerable<FilterResult> results = filter.Retrieve(m_filterParams);

            string[] initialSelection = null;
            string s;
            // Was parameter initially set?
            if (m_report.ReportParameters.IsDefined(filter.ParameterName) && !m_report.ReportParameters.IsDefined(DefaultParameters.IsAllSubFilter))
            {
                s = Convert.ToString(m_report.ReportParameters.GetObject(filter.ParameterName));
                initialSelection = s.Split(',');
                m_view.IsSubFilterSelectionEnabled = true;
            }

            foreach (FilterResult result in results)
            {
                if (initialSelection != null)
                {
                    m_view.AddSubFilterResult(result, initialSelection.Any(o => o == result.Id.ToString()));
                }
                else m_view.AddSubFilterResult(result, false);
            }
        }

        /// <summary>
        /// Executes the filter.
        /// </summary>
        /// <param name="filter">The filter.</param>
        public void ExecuteFilter(IReportFilter filter)
        {
            m_lastFilter = filter;
            SetFilterParam(DefaultParameters.GroupId, m_groupId);
            SetFilterParam(DefaultParameters.UserId, m_userId);
            SetFilterParam(DefaultParameters.SiteId, m_site.Id);
            SetFilterParam(DefaultParameters.TemplateWeekNumber, m_templateWeekNumber);

            m_view.ClearFilterResults();
            m_currentFilterDescription.Clear();
            IEnumerable<FilterResult> results = filter.Retrieve(m_filterParams);

            string[] initialSelection = null;
            string s;

            // Was parameter initially set?
            if (m_report.ReportParameters.IsDefined(filter.ParameterName))
            {

                s = Convert.ToString(m_report.ReportParameters.GetObject(filter.ParameterName));
                initialSelection = s.Split(',');
                m_view.IsFilterSelectionEnabled = true;
            }

            // Resolves the current report object.
            Type rp = m_report.CustomReportObject(filter.Name);
            if (rp != null) m_report.ReportObject = rp;
            
            foreach (FilterResult result in results)
            {
                if (initialSelection != null)
                {
                    m_view.AddFilterResult(result, initialSelection.Any(o => o == result.Id.ToString()));
                }
                else m_view.AddFilterResult(result);
            }

            // Update the explanation
            m_view.Explanation = GenerateExplanation(false);
            m_view.IsAllowMultiSelect = filter.IsMultiSelect;
        }

        private string GetSelection()
        {
            m_currentFilterDescription.Clear();
            List<string> sel = new List<string>();
            if (m_lastFilter != null)
            {
                IEnumerable<FilterResult> results = m_view.FilterResults;
                foreach (FilterResult result in results)
                {
                    m_currentFilterDescription.Add(result.Description);
                    sel.Add(result.Id.ToString());
                }
            }
            return string.Join(",", sel.ToArray());
        }

        private string GetSelectionSubFilter()
        {
            List<string> sel = new List<string>();
            if (m_lastSubFilter != null)
            {
                IEnumerable<FilterResult> results = m_view.SubFilterResults;
                foreach (FilterResult result in results)
                {
                    sel.Add(result.Id.ToString());
                }
                if (!results.Any())
                {
                    results = m_view.AllSubFilterResults;
                    foreach (FilterResult result in results)
                    {
                        sel.Add(result.Id.ToString());
                        m_report.ReportParameters.SetParameter(DefaultParameters.IsAllSubFilter, true);
                    }
                }
            }
            return string.Join(",", sel.ToArray());
        }

        /// <summary>
        /// This gets called last to make sure that the report is good.
        /// </summary>
        public void PrepareforExecution()
        {
            // Wipe anything that was done before
            m_report.ReportParameters.Clear();
            
            m_report.ReportParameters.SetParameter(DefaultParameters.SiteId, m_site.Id);
            m_report.ReportParameters.SetParameter(DefaultParameters.GroupId, m_site.GroupId);
            m_report.ReportParameters.SetParameter(DefaultParameters.UserId, m_userId);
            m_report.ReportParameters.SetParameter(DefaultParameters.SortByField, m_sortfield);
            
            // What calue did we use?
            if (m_lastFilter != null)
            {
                m_report.ReportParameters.SetParameter(DefaultParameters.ExecutedFilter, m_lastFilter.ParameterName);
                if (m_view.IsFilterSelectionEnabled) m_report.ReportParameters.SetParameter(m_lastFilter.ParameterName, GetSelection());
            }
            if (m_lastSubFilter != null && (m_view.IsSubFilterSelectionEnabled || m_lastSubFilter.IsAllSelectionRequireValues))
            {
                m_report.ReportParameters.SetParameter(m_lastSubFilter.ParameterName, GetSelectionSubFilter());
            }
            m_report.ReportParameters.SetParameter(DefaultParameters.Explanation, GenerateExplanation(true));
            switch (m_currentReportPeriod)
            {
                case DatePeriodType.Day:
                    // time to get the date
                    m_report.ReportParameters.SetParameter(DefaultParameters.OnDate, m_rangeBegin);
                    break;
                case DatePeriodType.DateRange:
                    m_report.ReportParameters.SetParameter(DefaultParameters.RangeBegin, m_rangeBegin);
                    m_report.ReportParameters.SetParameter(DefaultParameters.RangeEnd, m_rangeEnd);
                    break;
                case DatePeriodType.Template:
                    m_report.ReportParameters.SetParameter(DefaultParameters.TemplateWeekNumber, m_templateWeekNumber);
                    m_report.ReportParameters.SetParameter(DefaultParameters.Weekending, DateUtilities.TemplateWeekending(StartDayOfWeek,m_templateWeekNumber));
                    break;
                case DatePeriodType.Weekending:
                    m_report.ReportParameters.SetParameter(DefaultParameters.Weekending, m_rangeBegin);
                    break;
            }
            // Now lets see if we have some other stuff
            foreach (CustomReportOption opt in m_report.Options)
            {
                foreach (ReportParameter par in opt.Parameters)
                {
                    if (par.IsSelected)
                    {
                        m_report.ReportParameters.SetParameter(opt.Name, par.OnValue);
                    }
                }
            }
        }

        /// <summary>
        /// Displays the report information which was set as the report
        /// object ?
        /// </summary>
        public void DisplayInfoView()
        {
            m_infoView.SetDescription(m_report.ReportComments);
            m_infoView.SetLabel(m_report.ReportTitle);
            m_infoView.Display();
        }

        private void NotifyListeners(DatePeriodType newType)
        {
            if (m_lastSubFilter != null)
            {                
                if (m_lastSubFilter.IsListening(newType))
                {
                    ExecuteSubFilter(m_lastSubFilter);
                }
            }
        }

        /// <summary>
        /// Changes the date type.
        /// </summary>
        /// <param name="newPeriodType">Type of the new period.</param>
        public void ChangePeriodType(DatePeriodType newPeriodType)
        {
            if (m_currentReportPeriod != newPeriodType)
            {
                m_currentReportPeriod = newPeriodType;
                m_view.Explanation = GenerateExplanation();
                m_view.DatePeriodType = newPeriodType;

                switch (newPeriodType)
                {
                    case DatePeriodType.Weekending:
                        m_view.IsRangeStartVisible = true;// True name is now "Week ending" and not "Range start"
                        m_view.IsRangeEndVisible = false;
                        m_view.IsWeekending = true;
                        m_view.IsTemplateVisible = false;
                        break;
                    case DatePeriodType.Day:
                        m_view.IsRangeStartVisible = true;// True name is now "ON/DAY" and not "Range start".
                        m_view.IsRangeEndVisible = false;
                        m_view.IsWeekending = false;
                        m_view.IsTemplateVisible = false;
                        break;
                    case DatePeriodType.DateRange:
                        m_view.IsRangeStartVisible = true;
                        m_view.IsRangeEndVisible = true;
                        m_view.IsWeekending = false;
                        m_view.IsTemplateVisible = false;
                        break;
                    case DatePeriodType.Template:
                        AddTemplateRosters();
                        m_view.IsRangeStartVisible = false;
                        m_view.IsRangeEndVisible = false;
                        m_view.IsWeekending = false;
                        m_view.IsTemplateVisible = true;
                        break;
                    default:
                        break;
                }
                NotifyListeners(newPeriodType);
            }
        }

        /// <summary>
        /// Sets the sort field.
        /// </summary>
        /// <param name="sortField">The sort field chosen by the given user</param>
        public void SetSortField(SortField sortField)
        {
            if (sortField != null)
            {
                m_sortfield = sortField.Name;
                m_sortCaption = sortField.Caption;
                this.m_view.Explanation = this.GenerateExplanation();
                foreach (ReportModel.SortField archSortField in m_report.SortBy.SortFields)
                {
                    archSortField.IsSelected = false;
                }
                sortField.IsSelected = true;
            }
        }

        /// <summary>
        /// Sets the template week number.
        /// </summary>
        /// <param name="weekNumber">The week number.</param>
        public void SetTemplateWeekNumber(int weekNumber)
        {
            if (m_templateWeekNumber != weekNumber)
            {
                m_templateWeekNumber = weekNumber;
                m_view.Explanation = GenerateExplanation();
                if (m_lastSubFilter != null)
                {
                    if (m_lastSubFilter.IsListening(DatePeriodType.Template))
                    {
                        ExecuteSubFilter(m_lastSubFilter);
                    }
                }
                
                
            }
        }

        /// <summary>
        /// Sets the range start.
        /// </summary>
        /// <param name="rangeStart">The range start.</param>
        public void SetRangeStart(DateTime rangeStart)
        {
            if (rangeStart.Date != m_rangeBegin)
            {
                m_rangeBegin = rangeStart.Date;
                m_view.RangeStart = rangeStart;
                m_view.Explanation = GenerateExplanation();
            }
        }

        /// <summary>
        /// Sets the range end.
        /// </summary>
        /// <param name="rangeEnd">The range end.</param>
        public void SetRangeEnd(DateTime rangeEnd)
        {
            if (rangeEnd != m_rangeEnd)
            {
                m_view.RangeEnd = rangeEnd;
                m_rangeEnd = rangeEnd.Date;
                m_view.Explanation = GenerateExplanation();
            }

        }

        public void Dispose()
        {
            m_view.Dispose();
        }
        #endregion Private Methods
        #region | Data members |

        private Guid m_groupId = Guid.Empty;
        private Guid m_userId = Guid.Empty;
        private Area m_site = null;
        private DatePeriodType m_currentReportPeriod;
        private DateTime m_rangeBegin;
        private DateTime m_rangeEnd;
        private int m_templateWeekNumber = 1;
        private IReportParameterView m_view = null;
        private IReportInfoView m_infoView = null;
        private Report m_report = null;
        private ReportParameters m_filterParams = new ReportParameters();
        private IAreaManager m_areaManager = null;
        private IRosterManager m_rosterManager = null;
        private IReportFilter m_lastFilter = null;
        private IReportFilter m_lastSubFilter = null;
        private IConfiguration m_configuration = null;
        private bool m_templatesAdded = false;
        private string m_sortfield = string.Empty;
        private string m_sortCaption = string.Empty;
        private List<string> m_currentFilterDescription = new List<string>();
        #endregion | Data members |
    }
}
