/*
 * Rates how suitable each employee is to work on a given roster date, producing one
 * EmployeeAvailabilityRecord per employee and classification. GenerateAvailability rebuilds the
 * rule lists and loads employees, optionally limited to the roster's area and always to those
 * whose expiry is not before the date. For each classification it asks CalculateSuitability, which
 * tries the whole-day rules, then the per-shift rules against existing shifts, then the
 * replaced-shift check when not in roster mode. An Available result can then be replaced by the
 * employee's weekly availability from CheckEmployeeAvailability. The rule lists are instance
 * fields, so CalculateSuitability depends on GenerateAvailability having filled them, and calls on
 * one instance share them.
 */
namespace Workforce.LorlaTor.Services.RosterAvailability
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using Workforce.LorlaTor.Core;
    using Workforce.LorlaTor.Services.Interfaces;
    using Workforce.LorlaTor.Services.PayrollEngine;

    public class EmployeeAvailabilityGenerator
    {
        private IEmployeeManager mEmployeeManager = null;

        private IEmployeeAvailabilityManager mAvailabilityManager = null;

        /// <summary>
        /// Per-shift rules, tried in list order against every shift of the date until one returns a
        /// result; refilled on each GenerateAvailability call.
        /// </summary>
        private List<IShiftSuitabilityRule> mShiftSuitabilityList = new List<IShiftSuitabilityRule>();

        /// <summary>
        /// Whole-day rules, checked before any shift rule. The first non-null result wins, so the
        /// order of insertion in GenerateAvailability sets precedence.
        /// </summary>
        private List<ISuitabilityRule> mSuitabilityList = new List<ISuitabilityRule>();

        /// <summary>
        /// When true, GenerateAvailability keeps only employees whose area lookup includes the
        /// roster's area.
        /// </summary>
        private bool m_fIsEmployeeAreasEnforced = false;

        /// <summary>
        /// Set true by the constructor. When false, CalculateSuitability also tries the
        /// replaced-shift rule for results that no other rule decided.
        /// </summary>
        private bool m_fRoster = false;

        public EmployeeAvailabilityGenerator(IEmployeeManager employeeManager, IEmployeeAvailabilityManager availabilityManager)
        {
            mEmployeeManager = employeeManager;
            mEmployeeManager.AutoReadEmployeeCards = false;
            mAvailabilityManager = availabilityManager;

            IsRoster = true;
        }

        public bool IsEmployeeAreasEnforced
        {
            get { return m_fIsEmployeeAreasEnforced; }
            set { m_fIsEmployeeAreasEnforced = value; }
        }

        public bool IsRoster
        {
            get { return m_fRoster; }
            set { m_fRoster = value; }
        }

        /// <summary>
        /// Returns the first non-null suitability in a fixed order: the whole-day rules, then each
        /// shift rule against each shift in the date's summary, then the replaced-shift rule
        /// outside roster mode, and finally a new Suitability.
        /// </summary>
        private Suitability CalculateSuitability(Roster roster, EmployeeTypeClassification classification, PayrollEmployee employee, DateTime rosterDate, PayrollDetail replaceShift)
        {
            Suitability suitability = null;
            PayrollDate payrollDate = employee.AddPayrollDate(rosterDate);

            foreach (ISuitabilityRule sRule in mSuitabilityList)
            {
                suitability = sRule.CheckSuitability(roster, classification, payrollDate);
                if (suitability != null)
                {
                    break;
                }
            }

            if (suitability == null)
            {
                foreach (PayrollDetail shift in payrollDate.Summary)
                {
                    foreach (IShiftSuitabilityRule ssRule in mShiftSuitabilityList)
                    {
                        suitability = ssRule.CheckSuitability(roster, classification, payrollDate, shift, replaceShift);
                        if (suitability != null)
                        {
                            break;
                        }
                    }

                    // Leaves the shift loop as well, so a later shift cannot overwrite a result
                    // already found.
                    if (suitability != null)
                    {
                        break;
                    }
                }
            }

            // still can't determine suitability?
            if (suitability == null)
            {
                // check the for replaced shift
                if (!IsRoster && replaceShift != null)
                {
                    suitability = new ReplacedShiftSuitabilityRule().CheckSuitability(classification, replaceShift);
                }

                if (suitability == null)
                {
                    // no rule for this, default to available
                    suitability = new Suitability();
                }
            }

            return suitability;
        }

        /// <summary>
        /// Returns null when the weekly pattern covers the whole weekday, which leaves the rule
        /// result untouched. Otherwise the result carries that day's pattern text. Its code becomes
        /// PartiallyAvailable when there is no replaced shift, or when the replaced shift's hours
        /// fall outside the pattern. If the pattern does cover the replaced shift, the code stays
        /// as the Suitability constructor set it.
        /// </summary>
        private Suitability CheckEmployeeAvailability(EmployeeAvailability availability, DateTime rosterDate, PayrollDetail replacedShift)
        {
            Suitability suitability = null;

            if (!availability.IsAvailableForFullDay(rosterDate.DayOfWeek))
            {
                suitability = new Suitability();
                suitability.Description = availability.ToString(rosterDate.DayOfWeek);

                if (replacedShift == null)
                {
                    suitability.Code = EmployeeSuitability.PartiallyAvailable;
                }
                else
                {
                    if (!availability.IsAvailable(replacedShift.RosterDetailDate, replacedShift.StartTime, replacedShift.EndTime))
                    {
                        suitability.Code = EmployeeSuitability.PartiallyAvailable;
                    }
                }
            }

            return suitability;
        }

        public IEnumerable<EmployeeAvailabilityRecord> GenerateAvailability(PayrollContainer container, DateTime rosterDate, Roster roster, PayrollDetail replaceShift, SecurityUser user)
        {
            // Rule lists are cleared and refilled first, so results never depend on rules from an
            // earlier call. The whole-day order below is the precedence CalculateSuitability
            // applies.
            mSuitabilityList.Clear();
            mShiftSuitabilityList.Clear();
            mShiftSuitabilityList.Add(new LeaveSuitabilityRule());
            mSuitabilityList.Add(new AreaEmployeeTypeSuitabiltyRule());
            mSuitabilityList.Add(new EmployeeAreaSuitabilityRule());
            mSuitabilityList.Add(new AlreadyRosteredSuitabilityRule());
            mSuitabilityList.Add(new RosteredDayOffSuitabilityRule());

            var sm = new RENDALOR.Security.SecurityManager(new Workforce.LorlaTor.Core.WorkforcePermissionDictionary());;
            sm.SetUserToken(new RENDALOR.Security.UserToken(user.Group.AccessKey));
            // Wage visibility is decided once, from the user's group access key, and then applies
            // to every record produced.
            var canSeeWage = sm.HasAccessTo(SecurityFlag.LiveWagesHourlyRate);

            //Fetch employees of the correct level
            List<EmployeeAvailabilityRecord> results = new List<EmployeeAvailabilityRecord>();

            IEnumerable<Employee> employees = mEmployeeManager.RetrieveSummaryList(container.GroupId, user.Id, false);

            var areas = mEmployeeManager.RetrieveEmployeeAreaLookup(container.GroupId, true);

            // filter basing on area
            if (IsEmployeeAreasEnforced)
            {
                // check if employee has the specified area
                employees = employees.Where(o => areas.RetrieveEmployeeAreas(o.Id).Any(z => z == roster.Area.Id));
            }

            // Employees whose ExpiryDate is earlier than rosterDate are skipped. The comparison
            // includes the time of day, so an expiry at midnight of the roster date excludes a
            // rosterDate with a later time.
            foreach (Employee e in employees.Where(o=>rosterDate <= o.ExpiryDate))
            {
                //Try and get the employee from the roster.
                PayrollEmployee rosterEmployee = container.Employees.FirstOrDefault(o => o.Employee != null && o.Employee.Id == e.Id);
                // Reusing the roster's PayrollEmployee lets the hour totals and the shift rules
                // see shifts already on this roster.
                if (rosterEmployee == null)
                {
                    //The employee is not on the roster yet, but we still need to look at their availability.
                    rosterEmployee = new PayrollEmployee(e.Id);
                    rosterEmployee.Employee = e;
                }

                // Areas are replaced from the lookup each time, which also changes the Employee
                // instance held by an existing roster entry.
                rosterEmployee.Employee.EmployeeArea.Clear();
                rosterEmployee.Employee.EmployeeArea.AddRange(areas.RetrieveEmployeeAreas(e.Id));

                if (rosterEmployee != null)
                {
                    decimal sHrs = rosterEmployee.ScheduledHours();
                    decimal aHrs = rosterEmployee.ActualHours();

                    //Grab the employees availability
                    EmployeeAvailability availability = mAvailabilityManager.RetrieveAvailability(rosterEmployee.Employee.Id);

                    //Calculate the employees age by the weekending date
                    DateTime ageDateTime = container.WeekendingDate.AddDays(-6);
                    if (ageDateTime.Year == 1950)
                    {
                        ageDateTime = DateTime.Now;
                    }

                    // Each classification returned becomes its own record, so an employee with no
                    // classifications produces no record at all.
                    Collection<EmployeeTypeClassification> classifications = mEmployeeManager.RetrieveEmployeeClassifications(e.Id, e.CalculateAge(ageDateTime));

                    // Weekly availability is checked once per employee and reused for every
                    // classification.
                    Suitability availabilitySuitability = CheckEmployeeAvailability(availability, rosterDate, replaceShift);

                    foreach (EmployeeTypeClassification t in classifications)
                    {
                        EmployeeAvailabilityRecord r = new EmployeeAvailabilityRecord();
                        
                        Suitability suitability = CalculateSuitability(roster, t, rosterEmployee, rosterDate, replaceShift);

                        //Set the availability issues.
                        if (suitability.Code == EmployeeSuitability.Available)
                        {
                            // Only an Available rule result can be replaced by the weekly pattern;
                            // any other code is kept, along with its own description.
                            if (availabilitySuitability != null)
                            {
                                suitability = availabilitySuitability;
                            }
                        }

                        //Add the record.
                        r.Employee = new SimpleEmployee(e);
                        r.Suitability = suitability.Code;
                        r.AvailabilityString = suitability.Description;
                        r.ActualHours = aHrs;
                        r.ScheduledHours = sHrs;
                        r.Classification = t;

                        // Without the wage permission, WageRate is left at the record's default.
                        if (canSeeWage)
                        {
                            r.WageRate = t.AppliedWageRate();
                        }

                        results.Add(r);
                    }
                }
            }
            return results;
        }
    }
}
