/*
 * Drives a multi-page wizard that moves one employee to a new work type, wage award, working hours
 * and set of employee type classifications. Display loads the choices into the view and shows it,
 * and while it runs the view's calls reach ChangeWorkType, ChangeWageAward, Map, Next, Previous
 * and Save. Map fills m_mapping by pairing each existing classification with a replacement taken
 * from the new wage rate, either chosen automatically or picked by the user. Save writes the
 * employee and every mapping pair inside one transaction. Display clears m_employee when it
 * returns, so Map, ChangeWorkType and Save only work while Display is running.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Workforce.Views.Interfaces;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services.Interfaces;
using System.Collections.ObjectModel;
using System.Transactions;
using System.Windows.Forms;
using Workforce.Views.EmployeeEditor;
using RENDALOR.Common.Messaging;
using RENDALOR.Database.Core;
using Workforce.LorlaTor.Services;
using RENDALOR.Configuration;
using Workforce.Views.Presenters.EmployeeTypeChangeWizard;

namespace Workforce.Views.Presenters
{
    public class EmployeeTypeChangeWizardPresenter : IDisposable
    {
        /// <summary>
        /// Work type id treated as salaried: it shows the weekly salary field, makes Map accept any
        /// classification as a fallback, and is the only case where Save keeps a weekly salary
        /// amount.
        /// </summary>
        private const int SalariedWorkTypeId = 1;

        private Employee m_employee = null;
        private IEmployeeTypeChangeWizardView m_view = null;
        /// <summary>
        /// Page last passed to DisplayPage; Next and Previous branch on it.
        /// </summary>
        private EmployeeTypeChangeWizardPageType m_currentPage;
        private IEmployeeManager m_employeeManager = null;
        private IWageAwardManager m_wageAwardManager = null;
        private IWorkTypeManager m_workTypeManager = null;
        private IWorkingHoursManager m_workingHoursManager = null;
        private IWageRateManager m_wageRateManager = null;
        private ICalendarManager m_calendarManager = null;
        /// <summary>
        /// Set only by ChangeWageAward; GetEmployeeType and Save read its Id.
        /// </summary>
        private WageAward m_wageAward = null;
        private WorkType m_workType = null;
        /// <summary>
        /// Selected working hours; null means AddWorkingHours preselects the first entry it lists.
        /// </summary>
        private WorkingHours m_workingHour = null;
        /// <summary>
        /// Weekly salary that Save writes for the salaried work type; it changes only through
        /// ChangeSalaryAmount.
        /// </summary>
        private decimal m_salaryWeeklyAmount = 0;
        /// <summary>
        /// Keys are the employee's current classifications and values their chosen replacements, or
        /// null while still unmapped.
        /// </summary>
        private Dictionary<EmployeeTypeClassification, EmployeeTypeClassification> m_mapping = new Dictionary<EmployeeTypeClassification, EmployeeTypeClassification>();
        private IConfiguration m_configuration = null;

        public EmployeeTypeChangeWizardPresenter(IEmployeeTypeChangeWizardView view,
                                                 IConfiguration configuration,
                                                 IEmployeeManager employeeManager, 
                                                 IWageAwardManager wageAwardManager,
                                                 IWorkTypeManager workTypeManager,
                                                 IWorkingHoursManager workingHoursManager,
                                                 IWageRateManager wageRateManager,
                                                 ICalendarManager calendarManager)
        {
            // Every dependency is required; a null argument throws ArgumentNullException naming
            // it.
            if (view == null)
            {
                throw new ArgumentNullException("view");
            }
            m_view = view;

            if (configuration == null)
            {
                throw new ArgumentNullException("configuration");
            }
            m_configuration = configuration;
            
            if (employeeManager == null)
            {
                throw new ArgumentNullException("employeeManager");
            }
            m_employeeManager = employeeManager;

            if (wageAwardManager == null)
            {
                throw new ArgumentNullException("wageAwardManager");
            }
            m_wageAwardManager = wageAwardManager;

            if (workTypeManager == null)
            {
                throw new ArgumentNullException("workTypeManager");
            }
            m_workTypeManager = workTypeManager;

            if (workingHoursManager == null)
            {
                throw new ArgumentNullException("workingHoursManager");
            }
            m_workingHoursManager = workingHoursManager;

            if (wageRateManager == null)
            {
                throw new ArgumentNullException("wageRateManager");
            }
            m_wageRateManager = wageRateManager;

            if (calendarManager == null)
            {
                throw new ArgumentNullException("calendarManager");
            }
            m_calendarManager = calendarManager;
        }

        /// <summary>
        /// Records the page before showing it so Next and Previous know where the wizard stands.
        /// </summary>
        private void DisplayPage(EmployeeTypeChangeWizardPageType pageType)
        {
            m_currentPage = pageType;
            m_view.DisplayPage(pageType);
        }

        /// <summary>
        /// Lists all work types with the employee's current one marked, and starts the wizard's
        /// selection as a clone of it; AddWorkingHours needs m_workType set here first.
        /// </summary>
        private void AddWorkTypes()
        {
            Collection<WorkType> list = m_workTypeManager.RetrieveList();
            foreach (WorkType workType in list)
            {
                m_view.AddWorkType(workType, (workType.Id == m_employee.WorkType.Id));
            }
            m_workType = (WorkType)m_employee.WorkType.Clone();
        }

        /// <summary>
        /// Lists all wage awards with the employee's current one marked; m_wageAward stays unset
        /// until the view calls ChangeWageAward.
        /// </summary>
        private void AddWageAward()
        {
            Collection<WageAward> list = m_wageAwardManager.RetrieveList();
            foreach (WageAward wageAward in list)
            {
                m_view.AddWageAward(wageAward, (wageAward.Id == m_employee.WageAward.Id));
            }
        }

        /// <summary>
        /// Refills the hours list for the selected work type, casting its Id to WorkTypeCode. With
        /// nothing selected, the first entry becomes the selection; otherwise an entry is marked
        /// only when its Id matches, so a selection missing from the new list leaves none marked.
        /// </summary>
        private void AddWorkingHours()
        {
            m_view.ClearWorkingHours();
            Collection<WorkingHours> workingHours = m_workingHoursManager.RetrieveList((WorkTypeCode)m_workType.Id);
            foreach (WorkingHours workingHour in workingHours)
            {
                if (m_workingHour == null)
                {
                    m_workingHour = workingHour;
                }
                m_view.AddWorkingHours(workingHour, m_workingHour.Id == workingHour.Id);
            }
        }

        /// <summary>
        /// Ignores null. Clearing m_workingHour before AddWorkingHours makes the first hours entry
        /// of the new work type the default. The salary field is filled from the employee's stored
        /// amount, not from m_salaryWeeklyAmount.
        /// </summary>
        public void ChangeWorkType(WorkType workType)
        {
            if (workType != null)
            {
                m_workType = workType;
                m_workingHour = null;
                AddWorkingHours();
                m_view.IsWeeklySalaryVisible = (m_workType.Id == SalariedWorkTypeId);
                m_view.WeeklySalaryAmount = m_employee.SalaryWeeklyAmount;
            }
        }

        /// <summary>
        /// Next starts disabled on the first page; picking any wage award enables it.
        /// </summary>
        public void ChangeWageAward(WageAward wageAward)
        {
            if (wageAward != null)
            {
                m_wageAward = wageAward;
                m_view.IsNextButtonEnabled = true;
            }    
        }

        public void ChangeWorkingHours(WorkingHours workingHours)
        {
            if (workingHours != null)
            {
                m_workingHour = workingHours;
            }    
        }

        public void ChangeSalaryAmount(decimal amount)
        {
            m_salaryWeeklyAmount = amount;
        }

        /// <summary>
        /// Adds each current classification to the view and as an unmapped key; Dictionary.Add
        /// throws ArgumentException if a key is already present.
        /// </summary>
        private void AddClassifications()
        {
            Collection<EmployeeTypeClassification> list = m_employeeManager.RetrieveEmployeeClassifications(m_employee.Id);
            foreach (EmployeeTypeClassification employeeTypeClassification in list)
            {
                m_view.AddEmployeeTypeClassification(employeeTypeClassification);
                m_mapping.Add(employeeTypeClassification, null);
            }
        }

        /// <summary>
        /// The indexer overwrites an earlier replacement, or adds the key if AddClassifications did
        /// not load it.
        /// </summary>
        public void SetMapping(EmployeeTypeClassification oldClassification, EmployeeTypeClassification newClassification)
        {
            //map the values together
            m_mapping[oldClassification] = newClassification;
            //change the screen view
            m_view.SetEmployeeTypeMapping(oldClassification, newClassification);
        }

        /// <summary>
        /// Walks a copied key list so values can be written while looping. Clearing every pair
        /// leaves the mapping incomplete, so Next and Apply are both disabled.
        /// </summary>
        public void ResetMapping()
        {
            List<EmployeeTypeClassification> keys = m_mapping.Keys.ToList();
            foreach(EmployeeTypeClassification classification in keys)
            {
                m_mapping[classification] = null;
                m_view.SetEmployeeTypeMapping(classification, null);
            }
            m_view.IsNextButtonEnabled = false;
            m_view.IsApplyButtonEnabled = false;
        }

        /// <summary>
        /// True when no key maps to null, so an empty mapping counts as complete; two
        /// classifications with one still null give false.
        /// </summary>
        private bool IsMappingComplete()
        {
            foreach (EmployeeTypeClassification classification in m_mapping.Keys)
            {
                if (m_mapping[classification] == null)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Ignores a null employee. AddWorkTypes must run before AddWorkingHours because the hours
        /// list is filtered by m_workType. The finally block detaches the presenter and clears
        /// m_employee even when loading or displaying throws.
        /// </summary>
        public void Display(Employee employee)
        {
            if (employee != null)
            {
                m_employee = employee;
                //setup the events for the view
                m_view.AttachPresenter(this);
                try
                {
                    // Seeds the selection so AddWorkingHours marks the employee's current hours.
                    m_workingHour = m_employee.WorkingHours;

                    //only do this once and then use the view as it will update the 
                    // values against the employee object not the saved proeprty.
                    m_view.IsPreviousButtonEnabled = false;
                    m_view.IsNextButtonEnabled = false;
                    AddWorkTypes();
                    AddWageAward();
                    AddWorkingHours();
                    AddClassifications();
                    DisplayPage(EmployeeTypeChangeWizardPageType.SelectApplicableWageAward);
                    m_view.Display();
                }
                finally
                {
                    m_view.RemovePresenter();
                    m_employee = null;
                }
            }    
        }

        /// <summary>
        /// From the award page it moves to the employee type page, where Next is enabled only once
        /// every classification is mapped. From there it moves to the apply page, where Next turns
        /// off and Apply turns on; other pages do nothing.
        /// </summary>
        public void Next()
        {
            if (m_currentPage == EmployeeTypeChangeWizardPageType.SelectApplicableWageAward)
            {
                DisplayPage(EmployeeTypeChangeWizardPageType.SelectNewEmployeeType);
                m_view.IsPreviousButtonEnabled = true;
                m_view.IsNextButtonEnabled = IsMappingComplete();
            }
            else if (m_currentPage == EmployeeTypeChangeWizardPageType.SelectNewEmployeeType)
            {
                DisplayPage(EmployeeTypeChangeWizardPageType.ApplyChanges);
                m_view.IsPreviousButtonEnabled = true;
                m_view.IsNextButtonEnabled = false;
                m_view.IsApplyButtonEnabled = true;
            }
        }

        /// <summary>
        /// Steps back one page; Previous is disabled on the award page because that page is first.
        /// </summary>
        public void Previous()
        {
            if (m_currentPage == EmployeeTypeChangeWizardPageType.SelectNewEmployeeType)
            {
                DisplayPage(EmployeeTypeChangeWizardPageType.SelectApplicableWageAward);
                m_view.IsPreviousButtonEnabled = false;
                m_view.IsNextButtonEnabled = true;
            }
            else if (m_currentPage == EmployeeTypeChangeWizardPageType.ApplyChanges)
            {
                DisplayPage(EmployeeTypeChangeWizardPageType.SelectNewEmployeeType);
                m_view.IsPreviousButtonEnabled = true;
                m_view.IsNextButtonEnabled = true;
            }
        }

        /// <summary>
        /// Resolves a PromptEmployeeType request from the container, filters it by the selected
        /// work type and wage award, and returns its EmployeeType, or null when the request is not
        /// IsOk. Both m_workType and m_wageAward must be set.
        /// </summary>
        public EmployeeType GetEmployeeType()
        {
            PromptEmployeeType request = IoC.Resolve<PromptEmployeeType>();
            request.WorkTypeId = m_workType.Id;
            request.WageAwardId = m_wageAward.Id;
            if (request.Execute().IsOk())
            {
                return (EmployeeType)request.Result.ReturnValue;
            }
            return null;
        }

        /// <summary>
        /// Lets the user pick one candidate, then loads the wage classification for the Guid
        /// returned.
        /// </summary>
        private WageClassification DisplayClassificationList(IEnumerable<EmployeeTypeClassification> list)
        {
            Guid result = m_view.PromptForClassificationId(list);
            return m_wageRateManager.RetrieveWageClassification(result);
        }

        /// <summary>
        /// Chooses a replacement for one existing classification. The user picks an employee type,
        /// its actual wage rate is loaded, and every wage classification of that rate becomes a
        /// candidate for this employee. Returns early on a null classification or when no employee
        /// type comes back.
        /// </summary>
        public void Map(EmployeeTypeClassification oldClassification)
        {
            if (oldClassification == null)
            {
                return;
            }
            EmployeeType selectedEmployeeType = GetEmployeeType();
            if (selectedEmployeeType != null)
            {
                //select the next agreement pwer rate
                WageRate selectedWageRate = m_wageRateManager.Retrieve(selectedEmployeeType.WageRate.ActualWageRate.Id);
                //select the next IM classifications
                Collection<WageClassification> list = m_wageRateManager.RetrieveWageClassificationList(selectedWageRate.Id);
                // Lowest category that may match the employee's age exactly.
                int minAgeFlag = m_configuration.GetInt(SiteSettingConfigSwitches.WageClassificationMinimumAge);
                WageClassification selectedClassification = new WageClassification();
                List<EmployeeTypeClassification> oldClassifications = new List<EmployeeTypeClassification>();
                // Automatic choice applies only to rates derived for minors with a junior
                // classification or derived for professionals, and later matches overwrite earlier
                // ones. With categories 15, 16, 17 and 21 (the open age) and a minimum of 15, age
                // 17 gets 17 and age 25 gets 21. For the salaried work type every classification
                // matches a branch, so the last one wins.
                foreach (WageClassification wageClassification in list)
                {
                    if (((selectedWageRate.DerivationMethodCode == WageRateDerivationMethod.DerivedForMinors) && (selectedWageRate.ActualWageRate.JuniorWageClassification != null)) ||
                        (selectedWageRate.DerivationMethodCode == WageRateDerivationMethod.DerivedForProfessionals))
                    {
                        if ((wageClassification.Category >= minAgeFlag) && (wageClassification.Category == m_employee.Age))
                        {
                            selectedClassification = wageClassification;
                        }
                        else if ((wageClassification.Category == wageClassification.WageRate.OpenAge) && (m_employee.Age > wageClassification.Category))
                        {
                            selectedClassification = wageClassification;
                        }
                        else if (m_workType.Id == SalariedWorkTypeId)
                        {
                            selectedClassification = wageClassification;
                        }
                    }

                    // Each classification is wrapped as a candidate whether or not it was chosen,
                    // so the prompt and the later lookup both see all of them.
                    EmployeeTypeClassification oldEmployeeTypeClassification = new EmployeeTypeClassification();
                    oldEmployeeTypeClassification.EmployeeType = selectedEmployeeType;
                    oldEmployeeTypeClassification.WageClassification = wageClassification;
                    oldEmployeeTypeClassification.Employee.Id = m_employee.Id;
                    oldClassifications.Add(oldEmployeeTypeClassification);
                }
                //match the old and new IM classifications
                if (selectedClassification != null)
                {
                    // An Id of Guid.Empty is taken as no automatic match, so the user picks from
                    // the candidates instead.
                    if (selectedClassification.Id == Guid.Empty)
                    {
                        selectedClassification = DisplayClassificationList(oldClassifications);
                    }
                    //set the mapping and update the view
                    if (selectedClassification != null)
                    {
                        // A null or Guid.Empty result leaves this classification unmapped.
                        if (selectedClassification.Id != Guid.Empty)
                        {
                            // Finds the candidate wrapping the chosen classification and carries
                            // over IsFirst from the classification being replaced before storing
                            // the pair.
                            EmployeeTypeClassification newEmployeeTypeClassification = oldClassifications.FirstOrDefault(
                                o => (o.WageClassification.Id == selectedClassification.Id));
                            newEmployeeTypeClassification.IsFirst = oldClassification.IsFirst;
                            SetMapping(oldClassification, newEmployeeTypeClassification);
                            // Once every pair is mapped, Next is enabled and Apply disabled, so
                            // the apply page is reached through Next.
                            if (IsMappingComplete())
                            {
                                m_view.IsNextButtonEnabled = true;
                                m_view.IsApplyButtonEnabled = false;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Applies the wizard's choices to a freshly retrieved copy of the employee in one scope;
        /// if anything throws before Complete, the scope is disposed uncommitted and rolls back.
        /// </summary>
        public void Save()
        {
            int minimumWeeks = m_configuration.GetInt(SiteSettingConfigSwitches.StandardWorkingWeekCount);
            using (TransactionScope transactions = TransactionScopeBuilder.CreateDefault())
            {
                Employee employee = m_employeeManager.Retrieve(m_employee.Id);
                // Standard week rows follow changes in RequiresStandardWorkingWeek: they are
                // deleted when the new work type drops it and created for the configured week
                // count when it adds it. The new work type is set on the employee before that call
                // receives it, and an unchanged requirement touches nothing.
                if (employee.WorkType.RequiresStandardWorkingWeek && (!m_workType.RequiresStandardWorkingWeek))
                {
                    m_calendarManager.DeleteStandardWeek(employee.Id);
                }
                else if ((!employee.WorkType.RequiresStandardWorkingWeek) && (m_workType.RequiresStandardWorkingWeek))
                {
                    employee.WorkType = (WorkType)m_workType.Clone();
                    m_calendarManager.InitialiseStandardWorkingWeek(employee, minimumWeeks);
                }
                // Only the Ids of the selected hours, award and work type are written onto the
                // employee's existing objects.
                employee.WorkingHours.Id = m_workingHour.Id;
                employee.WageAward.Id = m_wageAward.Id;
                employee.WorkType.Id = m_workType.Id;
                // Non-salaried work types store a weekly salary of zero.
                if (m_workType.Id == SalariedWorkTypeId)
                    employee.SalaryWeeklyAmount = m_salaryWeeklyAmount;
                else
                    employee.SalaryWeeklyAmount = 0;
                m_employeeManager.Update(employee.Id, employee);
                // Each pair is passed as old and new classification after the employee update,
                // inside the same transaction.
                foreach(KeyValuePair<EmployeeTypeClassification, EmployeeTypeClassification> p in m_mapping)
                {
                    m_employeeManager.ChangeEmployeeTypeClassification(employee.Id, p.Key, p.Value);
                }
                transactions.Complete();    
            }
        }

        public void Dispose()
        {
            m_view.Dispose();
        }
    }
}
