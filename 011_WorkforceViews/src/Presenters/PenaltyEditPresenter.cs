/*
 * Drives an edit form for a single penalty record. Create, View or Edit loads or builds the
 * penalty into m_current, fills the view's general fields and the one type-specific editor that
 * matches the penalty type's classification, shows the view, and detaches afterwards. While the
 * view is shown it calls the public setters. Most setters build a typed wrapper over m_current,
 * skip unchanged values, validate, assign, push the stored value back to the editor and set
 * RequiresSave. Validation messages go to the view through SendValidationError. Save checks the
 * whole record, then writes it and its wage award links inside one transaction.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Transactions;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Core.Penalties;
using Workforce.LorlaTor.Services.Interfaces;
using Workforce.LorlaTor.Validation;
using Workforce.LorlaTor.Validation.Validator;
using Workforce.Views.Core;
using Workforce.Views.Interfaces;
using RENDALOR.Database.Core;
using DayOfWeek = System.DayOfWeek;
using RENDALOR.Security;

namespace Workforce.Views.Presenters
{
    /// <summary>
    /// One instance serves one view for its whole life: every method talks to the view passed in
    /// the constructor, and Dispose disposes that view.
    /// </summary>
    public class PenaltyEditPresenter : IDisposable
    {
        /// <summary>
        /// Backing store for RequiresSave; change it through the property so the view's indicator
        /// stays in step.
        /// </summary>
        private bool m_requiresSave;
        /// <summary>
        /// The form being driven; every setter echoes its stored result here, and validation
        /// messages are sent here.
        /// </summary>
        private IPenaltyEditView m_view;
        /// <summary>
        /// Loads, creates and updates penalties and their wage award links.
        /// </summary>
        private IPenaltyManager m_mngr;
        /// <summary>
        /// The penalty being edited. It is null until Create, View or Edit assigns it, so the
        /// setters and Save depend on one of those having run first.
        /// </summary>
        private Penalty m_current;
        /// <summary>
        /// Source of the penalty types offered in the type picker.
        /// </summary>
        private IPenaltyTypeManager m_ptManager;
        private IPayrollInterface m_payrollInterface;
        /// <summary>
        /// Source of every wage award listed for selection.
        /// </summary>
        private IWageAwardManager m_wageAwardManager;
        private SecurityManager m_securityManager;

        /// <summary>
        /// Bounds used only for hours-per-week ranges, in place of the 0 to 24 day bounds that the
        /// other hour fields use.
        /// </summary>
        private static readonly int MinHoursPerWeek = 0;
        private static readonly int MaxHoursPerWeek = 999;

        /// <summary>
        /// Each dependency is checked before it is stored, so a null argument throws
        /// ArgumentNullException and no partly built presenter is returned.
        /// </summary>
        public PenaltyEditPresenter(IPenaltyEditView view, IPenaltyManager manager, IPenaltyTypeManager penaltyTypeManager, IPayrollInterface payrollInterface, IWageAwardManager wageAwardManager, SecurityManager securityManager)
        {
            if (view == null) throw new ArgumentNullException("view");
            m_view = view;
            if (manager == null) throw new ArgumentNullException("manager");
            m_mngr = manager;
            if (penaltyTypeManager == null) throw new ArgumentNullException("penaltyTypeManager");
            m_ptManager = penaltyTypeManager;
            if (payrollInterface == null) throw new ArgumentNullException("payItemManager");
            m_payrollInterface = payrollInterface;
            if (wageAwardManager == null) throw new ArgumentNullException("wageAwardManager");
            m_wageAwardManager = wageAwardManager;
            if (securityManager == null) throw new ArgumentNullException("securityManager");
            m_securityManager = securityManager;
        }

        #region Methods

        /// <summary>
        /// Writes to the model and the view only on a real change, so repeating the current value
        /// does not mark the form dirty; the return is always the stored value.
        /// </summary>
        public bool SetIsActive(bool isActive)
        {
            if (m_current.IsActive != isActive)
            {
                m_current.IsActive = isActive;
                m_view.IsActive = isActive;
                RequiresSave = true;
            }
            return m_current.IsActive;
        }

        /// <summary>
        /// Empty or null text is accepted here; only Validate rejects a missing name, and it does
        /// so at save time.
        /// </summary>
        public string SetDescription(string description)
        {
            if (m_current.Description != description)
            {
                m_current.Description = description;
                m_view.Description = description;
                RequiresSave = true;
            }
            return m_current.Description;
        }

        /// <summary>
        /// Only a penalty that already has an Id is sent to the manager; for an unsaved penalty
        /// with an empty Id nothing happens.
        /// </summary>
        public void SynchroniseEmployeePenaltyType()
        {
            if (m_current.Id != Guid.Empty)
            {
                m_mngr.SynchroniseEmployeePenaltyType(m_current.Id);
            }
        }

        /// <summary>
        /// The allowed sign follows IsDeduction: a deduction rate must lie in -9999.99 to 0, and
        /// any other rate in 0 to 9999.99. For example, 25 on a deduction fails and sends a "Rate:
        /// " message, while -25 passes. Returns true only when the validator recorded no errors.
        /// </summary>
        private bool ValidateGeneralAllowanceRate(GeneralAllowancePenalty penalty, double rate)
        {
            IValidatable<double> validatable = new Validatable<double>(rate);

            if (penalty.IsDeduction)
            {
                new RangeValidator<double>(-9999.99, 0.0).Validate(validatable);
            }
            else
            {
                new RangeValidator<double>(0.0, 9999.99).Validate(validatable);
            }

            // Each recorded error is turned into text through a new MessageSource and sent with a
            // field prefix, so several errors produce several messages; the other validators below
            // follow this same reporting loop.
            MessageSource source = new MessageSource();
            foreach (IValidationError item in validatable.Errors)
            {
                m_view.SendValidationError("Rate: " + item.GetErrorMessage(source));
            }
            return (validatable.Errors.Count == 0);
        }

        /// <summary>
        /// An invalid rate leaves the stored rate unchanged. The editor is still reset to the
        /// stored value and the form is marked dirty either way, so the editor never keeps showing
        /// a rejected number.
        /// </summary>
        public double SetGeneralAllowanceRate(double rate)
        {
            GeneralAllowancePenalty penalty = new GeneralAllowancePenalty(m_current);
            if (ValidateGeneralAllowanceRate(penalty, rate))
            {
                penalty.PenaltyAllowanceRate = rate;
            }
            m_view.GeneralAllowancePenaltyEditor.PenaltyAllowanceRate = penalty.PenaltyAllowanceRate;
            RequiresSave = true;
            return penalty.PenaltyAllowanceRate;
        }

        /// <summary>
        /// The checkbox lock state is recalculated only on a real change, because auto-calculation
        /// decides which other checkboxes the user may edit.
        /// </summary>
        public bool SetIsGeneralAllowanceAutoCalculated(bool value)
        {
            GeneralAllowancePenalty penalty = new GeneralAllowancePenalty(m_current);
            if (penalty.IsAutomaticallyCalculated != value)
            {
                penalty.IsAutomaticallyCalculated = value;
                RequiresSave = true;
                SetGeneralAllowanceCheckBoxState(penalty);
            }
            return penalty.IsAutomaticallyCalculated;
        }

        /// <summary>
        /// Auto-calculated allowances lock the deduction, gross-exceeded and not-rostered
        /// checkboxes; manual ones unlock them. A SupervisorRemoval type also unticks and disables
        /// the auto-calculate checkbox on the view, and other types re-enable it.
        /// penalty.IsAutomaticallyCalculated itself is not changed here.
        /// </summary>
        private void SetGeneralAllowanceCheckBoxState(GeneralAllowancePenalty penalty)
        {
            m_view.GeneralAllowancePenaltyEditor.IsEmployeeDeductionEnabled = !penalty.IsAutomaticallyCalculated;
            m_view.GeneralAllowancePenaltyEditor.IsPaidIfGrossExceededEnabled = !penalty.IsAutomaticallyCalculated;
            m_view.GeneralAllowancePenaltyEditor.IsPaidWhenNotRosteredEnabled = !penalty.IsAutomaticallyCalculated;
            // If selected Allowance Type is Supervisor Removal, do not allow Auto-calculation
            if (penalty.PenaltyAllowanceType == PenaltyAllowanceType.SupervisorRemoval)
            {
                m_view.GeneralAllowancePenaltyEditor.IsAutoCalculated = false;
                m_view.GeneralAllowancePenaltyEditor.IsAutoCalculatedEnabled = false;
            }
            else
            {
                m_view.GeneralAllowancePenaltyEditor.IsAutoCalculatedEnabled = true;
            }
        }

        /// <summary>
        /// Keeps the rate's sign consistent with IsDeduction after that flag changes. For example,
        /// a rate of 50 with IsDeduction now true is resubmitted as -50, which passes the deduction
        /// range and is shown. A rate of 0 matches neither condition and is left alone.
        /// </summary>
        private void ReverseGeneralAllowanceRate()
        {
            GeneralAllowancePenalty penalty = new GeneralAllowancePenalty(m_current);
            // if the penalty is positive and it's a deduction OR it's negative and not a deduction
            if (penalty.PenaltyAllowanceRate < 0 && !penalty.IsDeduction || penalty.PenaltyAllowanceRate > 0 && penalty.IsDeduction)
            {
                SetGeneralAllowanceRate(penalty.PenaltyAllowanceRate * -1);
            }
        }

        /// <summary>
        /// The flag is stored before ReverseGeneralAllowanceRate runs, because that method reads
        /// IsDeduction from m_current to decide whether to flip the rate and which range to
        /// validate against.
        /// </summary>
        public bool SetIsEmployeeDeduction(bool isDeduction)
        {
            m_current.IsDeduction = isDeduction;
            m_view.GeneralAllowancePenaltyEditor.IsEmployeeDeduction = m_current.IsDeduction;
            ReverseGeneralAllowanceRate();
            RequiresSave = true;
            return m_current.IsDeduction;
        }

        /// <summary>
        /// Unlike the change-guarded setters, this one and the following checkbox setters assign
        /// and mark the form dirty even when the value is unchanged.
        /// </summary>
        public bool SetIsApplyTax(bool isApplyTax)
        {
            m_current.IsProRataTax = isApplyTax;
            m_view.GeneralAllowancePenaltyEditor.IsApplyTax = isApplyTax;
            RequiresSave = true;
            return m_current.IsProRataTax;
        }

        /// <summary>
        /// The view's exported-as-units flag is stored in the penalty's
        /// IsUnitsExportedAsDollarAmount field.
        /// </summary>
        public bool SetIsExportedAsUnits(bool isExported)
        {
            m_current.IsUnitsExportedAsDollarAmount = isExported;
            m_view.GeneralAllowancePenaltyEditor.IsIsExportedAsUnits = isExported;
            RequiresSave = true;
            return m_current.IsUnitsExportedAsDollarAmount;
        }

        public bool SetIsGrossPaidIfExceeded(bool isGrossPaid)
        {
            m_current.IsPaidIfGrossExceeded = isGrossPaid;
            m_view.GeneralAllowancePenaltyEditor.IsPaidIfGrossExceeded = isGrossPaid;
            RequiresSave = true;
            return m_current.IsPaidIfGrossExceeded;
        }

        public bool SetIsPaidWhenNotRostered(bool isPaidWhenNotRostered)
        {
            m_current.IsPaidIfNotRostered = isPaidWhenNotRostered;
            m_view.GeneralAllowancePenaltyEditor.IsPaidWhenNotRostered = isPaidWhenNotRostered;
            RequiresSave = true;
            return m_current.IsPaidIfNotRostered;
        }

        public bool SetIsSuperGuarentee(bool isSuperGuarentee)
        {
            m_current.IsSuperGuarantee = isSuperGuarentee;
            m_view.GeneralAllowancePenaltyEditor.IsSuperGuarentee = isSuperGuarentee;
            RequiresSave = true;
            return m_current.IsSuperGuarantee;
        }

        /// <summary>
        /// Changing the allowance type re-runs the checkbox rules, because SupervisorRemoval
        /// disables auto-calculation.
        /// </summary>
        public PenaltyAllowanceType SetPenaltyAllowanceType(PenaltyAllowanceType penaltyAllowanceType)
        {
            GeneralAllowancePenalty penalty = new GeneralAllowancePenalty(m_current);
            if (penalty.PenaltyAllowanceType != penaltyAllowanceType)
            {
                penalty.PenaltyAllowanceType = penaltyAllowanceType;
                m_view.GeneralAllowancePenaltyEditor.PenaltyAllowanceType = penalty.PenaltyAllowanceType;
                SetGeneralAllowanceCheckBoxState(penalty);
                RequiresSave = true;
            }
            return penalty.PenaltyAllowanceType;
        }

        /// <summary>
        /// Higher classification must be an integer from 0 to 99; errors are reported with a
        /// "Classification: " prefix.
        /// </summary>
        private bool ValidateHigherClassification(int newClassification)
        {
            IValidatable<int> validatable = new Validatable<int>(newClassification);
            new RangeValidator<int>(0, 99).Validate(validatable);
            MessageSource source = new MessageSource();
            foreach (IValidationError item in validatable.Errors)
            {
                m_view.SendValidationError("Classification: " + item.GetErrorMessage(source));
            }
            return (validatable.Errors.Count == 0);
        }

        /// <summary>
        /// An unchanged or out-of-range value leaves both the model and the editor as they were;
        /// the stored classification is returned.
        /// </summary>
        public int SetHigherClassification(int newClassification)
        {
            HigherClassificationPenalty higherPenalty = new HigherClassificationPenalty(m_current);
            if (higherPenalty.HigherClassification != newClassification)
            {
                if (ValidateHigherClassification(newClassification))
                {
                    higherPenalty.HigherClassification = newClassification;
                    m_view.HigherDutiesPenaltyEditor.HigherClassification = newClassification;
                    RequiresSave = true;
                }
            }
            return higherPenalty.HigherClassification;
        }

        /// <summary>
        /// Accepts only quarter-hour steps: the hours are multiplied by 100 and must divide by 25
        /// with no remainder. For example, 1.75 gives 175, remainder 0, and passes; 1.6 gives 160,
        /// remainder 10, and sends the 15-minute message.
        /// </summary>
        private bool ValidateHoursIncrement(double hours)
        {
            if ((((hours * 100) % 25) == 0)) return true;
            else
            {
                m_view.SendValidationError("Must be an increment of 15 minutes");
                return false;
            }
        }

        /// <summary>
        /// Day-length default for the range check: 0 to 24 hours.
        /// </summary>
        private bool ValidateHoursRange(double hours) { return ValidateHoursRange(hours, 0, 24); }

        /// <summary>
        /// Checks hours against the given bounds with the shared range validator and reports each
        /// error with an "Hours: " prefix.
        /// </summary>
        private bool ValidateHoursRange(double hours, int min, int max)
        {

            IValidatable<double> validatable = new Validatable<double>(hours);
            RangeValidator<double> validator = new RangeValidator<double>(min, max);
            validator.Validate(validatable);
            MessageSource source = new MessageSource();
            foreach (IValidationError item in validatable.Errors)
            {
                m_view.SendValidationError("Hours: " + item.GetErrorMessage(source));
            }
            return (validatable.Errors.Count == 0);
        }

        /// <summary>
        /// Day-length default for the combined check: quarter-hour steps from 0 to 24.
        /// </summary>
        private bool ValidateHours(double hours) { return ValidateHours(hours, 0, 24); }

        /// <summary>
        /// The increment check runs first and returns early, so a value that fails it produces only
        /// the 15-minute message and never a range message. For example, 30.5 passes the increment
        /// test and then fails the 0 to 24 range, while 30.1 fails only the increment test.
        /// </summary>
        private bool ValidateHours(double hours, int min, int max)
        {
            bool isValidIncrements = ValidateHoursIncrement(hours);
            if (isValidIncrements)
            {
                return (ValidateHoursRange(hours, min, max));
            }
            else return isValidIncrements;
        }

        /// <summary>
        /// The broken-workday calculation method needs no validation; it is stored and echoed to
        /// the editor only on change.
        /// </summary>
        public void SetCalulcationMethod(BrokeWorkdayMethod value)
        {
            BrokenWorkdayPenalty penalty = new BrokenWorkdayPenalty(m_current);
            if (penalty.CalculationMethod != value)
            {
                penalty.CalculationMethod = value;
                m_view.BrokenworkdayPenaltyEditor.CalculationMethod = value;
                RequiresSave = true;
            }
        }

        /// <summary>
        /// Only a real change is stored and marks the form dirty.
        /// </summary>
        public void SetIsPercentageOfBaseSalary(bool value)
        {
            BrokenWorkdayPenalty penalty = new BrokenWorkdayPenalty(m_current);
            if (penalty.IsPaidAsPercentageOfBaseSalary != value)
            {
                penalty.IsPaidAsPercentageOfBaseSalary = value;
                RequiresSave = true;
            }
        }

        /// <summary>
        /// Works on a clone of the chosen broken range, then writes it back to both the penalty and
        /// the editor through SetPenalty. Setting HoursFrom to 0 also zeroes HoursTo and
        /// AllowancePerDay, so the range is treated as unused.
        /// </summary>
        public void SetHoursFrom(int period, double hoursFrom)
        {
            BrokenWorkdayPenalty penalty = new BrokenWorkdayPenalty(m_current);
            // GetPenalty returns a copy, so edits to current reach the penalty only when
            // SetPenalty stores it.
            PenaltyBrokenWorkDay current = GetPenalty(period, penalty);
            if (current.HoursFrom != hoursFrom)
            {
                if (ValidateHours(hoursFrom))
                {
                    current.HoursFrom = hoursFrom;
                    if (hoursFrom == 0.0)
                    {
                        current.HoursTo = 0.0;
                        current.AllowancePerDay = 0.0;
                    }
                    RequiresSave = true;
                }
                // SetPenalty runs even when validation failed, so the editor is refreshed with the
                // unchanged copy and drops the rejected value.
                SetPenalty(period, penalty, current);
            }
        }

        /// <summary>
        /// Same clone, edit and store flow as SetHoursFrom; HoursTo must be a quarter-hour step
        /// from 0 to 24.
        /// </summary>
        public void SetHoursTo(int period, double hoursTo)
        {
            BrokenWorkdayPenalty penalty = new BrokenWorkdayPenalty(m_current);
            PenaltyBrokenWorkDay current = GetPenalty(period, penalty);
            if (current.HoursTo != hoursTo)
            {
                if (ValidateHours(hoursTo))
                {
                    current.HoursTo = hoursTo;
                    RequiresSave = true;
                }
                SetPenalty(period, penalty, current);
            }
        }

        /// <summary>
        /// Shared bound check for money amounts and loadings: any value from -9999.99 to 9999.99.
        /// Errors carry the supplied field name as a prefix.
        /// </summary>
        private bool ValidateDouble(string field, double allowance)
        {
            IValidatable<double> validatable = new Validatable<double>(allowance);
            new RangeValidator<double>(-9999.99, 9999.99).Validate(validatable);
            MessageSource source = new MessageSource();
            foreach (IValidationError item in validatable.Errors)
            {
                m_view.SendValidationError(field + ": " + item.GetErrorMessage(source));
            }
            return (validatable.Errors.Count == 0);
        }

        /// <summary>
        /// The allowance may be negative here, unlike the general allowance rate, because only the
        /// two-sided ±9999.99 bound applies.
        /// </summary>
        public void SetAllowancePerDay(int period, double allowance)
        {
            BrokenWorkdayPenalty penalty = new BrokenWorkdayPenalty(m_current);
            PenaltyBrokenWorkDay current = GetPenalty(period, penalty);
            if (current.AllowancePerDay != allowance)
            {
                if (ValidateDouble("Allowance", allowance))
                {
                    current.AllowancePerDay = allowance;
                    RequiresSave = true;
                }
                SetPenalty(period, penalty, current);
            }
        }

        /// <summary>
        /// Each range is cloned twice, so the penalty and the editor hold separate instances and a
        /// later edit to one cannot alter the other. Period 1 and period 2 select the first and
        /// second range; any other number, not just 3, writes the third.
        /// </summary>
        private void SetPenalty(int period, BrokenWorkdayPenalty penalty, PenaltyBrokenWorkDay newPenalty)
        {
            if (period == 1)
            {
                penalty.FirstBrokenRange = (PenaltyBrokenWorkDay)newPenalty.Clone();
                m_view.BrokenworkdayPenaltyEditor.Broken1 = (PenaltyBrokenWorkDay)newPenalty.Clone();
            }
            else if (period == 2)
            {
                penalty.SecondBrokenRange = (PenaltyBrokenWorkDay)newPenalty.Clone();
                m_view.BrokenworkdayPenaltyEditor.Broken2 = (PenaltyBrokenWorkDay)newPenalty.Clone();
            }
            else
            {
                penalty.ThirdBrokenRange = (PenaltyBrokenWorkDay)newPenalty.Clone();
                m_view.BrokenworkdayPenaltyEditor.Broken3 = (PenaltyBrokenWorkDay)newPenalty.Clone();
            }
        }

        /// <summary>
        /// Returns a clone, so callers can edit freely before committing with SetPenalty. Like
        /// SetPenalty, it sends any period other than 1 or 2 to the third range, so the two stay
        /// paired for every period value.
        /// </summary>
        private PenaltyBrokenWorkDay GetPenalty(int period, BrokenWorkdayPenalty penalty)
        {
            if (period == 1)
            {
                return (PenaltyBrokenWorkDay)penalty.FirstBrokenRange.Clone();
            }
            else if (period == 2)
            {
                return (PenaltyBrokenWorkDay)penalty.SecondBrokenRange.Clone();
            }
            else
            {
                return (PenaltyBrokenWorkDay)penalty.ThirdBrokenRange.Clone();
            }
        }

        /// <summary>
        /// Only the first loading range is edited here; a new wrapper over m_current is built on
        /// each call.
        /// </summary>
        private PenaltyLoadingRange GetRange()
        {
            AppliedShiftLoadingPenalty penalty = new AppliedShiftLoadingPenalty(m_current);
            return penalty.FirstRange;
        }

        /// <summary>
        /// Stores a clone of the edited range back through a new wrapper.
        /// </summary>
        private void SetRange(PenaltyLoadingRange range)
        {
            AppliedShiftLoadingPenalty penalty = new AppliedShiftLoadingPenalty(m_current);
            penalty.FirstRange = (PenaltyLoadingRange)range.Clone();
        }

        /// <summary>
        /// newStart is an int, so ValidateHours resolves to the int overload, which checks time
        /// encoding and the 0 to 2400 bound rather than quarter-hour steps. The editor's Range1
        /// start is set to the stored value whether or not the change was accepted.
        /// </summary>
        public int SetRangeStart(int newStart)
        {
            PenaltyLoadingRange range = GetRange();
            if (range.StartTime != newStart)
            {
                if (ValidateHours(newStart))
                {
                    range.StartTime = newStart;
                    SetRange(range);
                    RequiresSave = true;
                }
            }
            m_view.AppliedShiftLoadingEditor.Range1.StartTime = range.StartTime;
            return range.StartTime;
        }

        /// <summary>
        /// Mirrors SetRangeStart for the end time, including the int overload of ValidateHours.
        /// </summary>
        public int SetRangeEnd(int newEnd)
        {
            PenaltyLoadingRange range = GetRange();
            if (range.EndTime != newEnd)
            {
                if (ValidateHours(newEnd))
                {
                    range.EndTime = newEnd;
                    SetRange(range);
                    RequiresSave = true;
                }
            }
            m_view.AppliedShiftLoadingEditor.Range1.EndTime = range.EndTime;
            return range.EndTime;
        }

        /// <summary>
        /// The range stores decimal loadings, so the incoming double is converted for both the
        /// comparison and the assignment. Validation still applies the ±9999.99 bound to the
        /// double.
        /// </summary>
        public void SetRangeLoading(double loading)
        {
            PenaltyLoadingRange range = GetRange();
            if (range.Loading != (decimal)loading)
            {
                if (ValidateDouble("loading", loading))
                {
                    range.Loading = (decimal)loading;
                    SetRange(range);
                    RequiresSave = true;
                }
            }
            m_view.AppliedShiftLoadingEditor.Range1.Loading = range.Loading;
        }

        /// <summary>
        /// Two checks share one message. DateUtilities.EncodeTime must accept the value for today's
        /// date, and the value must then fall within the validator's 0 to 2400 bounds. An
        /// EncodeTime exception returns at once, so each failure sends only one message.
        /// </summary>
        private bool ValidateHours(int hours)
        {
            try
            {
                DateUtilities.EncodeTime(DateTime.Today, hours);
            }
            catch
            {
                m_view.SendValidationError("Time must be specified in the format 'hh:mm AM' e.g. 07:00 AM");
                return false;
            }

            IValidatable<int> validatable = new Validatable<int>(hours);
            RangeValidator<int> validator = new RangeValidator<int>(0, 2400);
            validator.Validate(validatable);
            if (validatable.Errors.Count != 0)
            {
                m_view.SendValidationError("Time must be specified in the format 'hh:mm AM' e.g. 07:00 AM");
            }
            return (validatable.Errors.Count == 0);
        }

        /// <summary>
        /// Minimum allowance when the entire shift is worked, limited to ±9999.99. The editor is
        /// refreshed only when a different value arrived.
        /// </summary>
        public void SetMinimumAllowanceIfShiftWorked(double newAllowance)
        {
            SpecialTimePenalty penalty = new SpecialTimePenalty(m_current);
            if (penalty.MinimumAllowanceIfEntireShiftWorked != newAllowance)
            {
                if (ValidateDouble("Allowance", newAllowance))
                {
                    penalty.MinimumAllowanceIfEntireShiftWorked = newAllowance;
                    RequiresSave = true;
                }
                m_view.SpecialTimePenaltyEditor.MinAllowanceIfEntireShiftWorked = penalty.MinimumAllowanceIfEntireShiftWorked;
            }
        }

        /// <summary>
        /// Same rules as SetMinimumAllowanceIfShiftWorked, for the shift-not-worked amount.
        /// </summary>
        public void SetMinimumAllowanceIfShiftNotWorked(double newAllowance)
        {
            SpecialTimePenalty penalty = new SpecialTimePenalty(m_current);
            if (penalty.MinimumAllowanceIfEntireShiftNotWorked != newAllowance)
            {
                if (ValidateDouble("Allowance", newAllowance))
                {
                    penalty.MinimumAllowanceIfEntireShiftNotWorked = newAllowance;
                    RequiresSave = true;
                }
                m_view.SpecialTimePenaltyEditor.MinAllowanceIfEntireShiftNotWorked = penalty.MinimumAllowanceIfEntireShiftNotWorked;
            }
        }

        /// <summary>
        /// The editor shows times as DateTime values, so the stored int start is turned back into a
        /// time on today's date through EncodeStartTime, whether or not the new value was accepted.
        /// </summary>
        public void SetSpecialStartTime(int newStart)
        {
            SpecialTimePenalty penalty = new SpecialTimePenalty(m_current);
            if (penalty.StartTime != newStart)
            {
                if (ValidateHours(newStart))
                {
                    penalty.StartTime = newStart;
                    RequiresSave = true;
                }
            }
            m_view.SpecialTimePenaltyEditor.AppliesFrom = penalty.EncodeStartTime(DateTime.Today);
        }


        /// <summary>
        /// Same flow as SetSpecialStartTime for the end time, displayed through EncodeEndTime.
        /// </summary>
        public void SetSpecialEndTime(int endTime)
        {
            SpecialTimePenalty penalty = new SpecialTimePenalty(m_current);
            if (penalty.EndTime != endTime)
            {
                if (ValidateHours(endTime))
                {
                    penalty.EndTime = endTime;
                    RequiresSave = true;
                }
            }
            m_view.SpecialTimePenaltyEditor.AppliesTo = penalty.EncodeEndTime(DateTime.Today);
        }

        /// <summary>
        /// The decimal rate is converted to double only for the shared ±9999.99 check; the decimal
        /// value is what gets stored.
        /// </summary>
        public void SetSpecialTimeHourlyRate(decimal newRate)
        {
            SpecialTimePenalty penalty = new SpecialTimePenalty(m_current);
            if (penalty.HourAllowance != newRate)
            {
                if (ValidateDouble("HourlyRate", (double)newRate))
                {
                    penalty.HourAllowance = newRate;
                    RequiresSave = true;
                }
            }
            m_view.SpecialTimePenaltyEditor.AllowancePerHour = penalty.HourAllowance;
        }

        /// <summary>
        /// The payment method needs no validation; the editor is updated only on change.
        /// </summary>
        public void SetSpecialTimePaymentMethod(BreakTimeBasedOnMethod method)
        {
            SpecialTimePenalty penalty = new SpecialTimePenalty(m_current);
            if (penalty.PaidMethod != method)
            {
                penalty.PaidMethod = method;
                RequiresSave = true;
                m_view.SpecialTimePenaltyEditor.PaymentMethod = method;
            }
        }

        public void SetIsRoundupEnabled(bool isEnabled)
        {
            SpecialTimePenalty penalty = new SpecialTimePenalty(m_current);
            if (penalty.IsRoundupEnabled != isEnabled)
            {
                penalty.IsRoundupEnabled = isEnabled;
                m_view.SpecialTimePenaltyEditor.IsRoundupEnabled = isEnabled;
                RequiresSave = true;
            }
        }

        public void SetAddsToOrdinaryTimes(bool isAdding)
        {
            SpecialTimePenalty penalty = new SpecialTimePenalty(m_current);
            if (penalty.AddToOrdinaryTimes != isAdding)
            {
                penalty.AddToOrdinaryTimes = isAdding;
                m_view.SpecialTimePenaltyEditor.AddsToOrdinaryTimes = isAdding;
                RequiresSave = true;
            }
        }

        /// <summary>
        /// Used for the engagement minimums and the mixed-function after-period: quarter-hour steps
        /// strictly below 8 hours. For example, 7.75 passes, and 8 is rejected with the working-day
        /// message. An increment failure has already sent its own message, so each rejection
        /// produces one message.
        /// </summary>
        private bool ValidateNormalDayHours(double hours)
        {
            if (ValidateHoursIncrement(hours))
            {
                if (hours >= 8)
                {
                    m_view.SendValidationError("Should be less than a normal working day");
                    return false;
                }
                else return true;
            }
            else return false;
        }

        /// <summary>
        /// A rejected value keeps the previous minimum; the editor always ends up showing the
        /// stored value.
        /// </summary>
        public void SetHoursInFirstEngagement(double hours)
        {
            MinimumHoursPenalty penalty = new MinimumHoursPenalty(m_current);
            if (penalty.MinimumHoursInFirstEngagement != hours)
            {
                if (ValidateNormalDayHours(hours))
                {
                    penalty.MinimumHoursInFirstEngagement = hours;
                    RequiresSave = true;
                }
            }
            m_view.MinimumHoursPerShiftPenaltyEditor.MinimumHoursInFirstEngagement = penalty.MinimumHoursInFirstEngagement;
        }

        public void SetHoursInSubsequentEngagement(double hours)
        {
            MinimumHoursPenalty penalty = new MinimumHoursPenalty(m_current);
            if (penalty.MinimumHoursInSubsequentEngagements != hours)
            {
                if (ValidateNormalDayHours(hours))
                {
                    penalty.MinimumHoursInSubsequentEngagements = hours;
                    RequiresSave = true;
                }
            }
            m_view.MinimumHoursPerShiftPenaltyEditor.MinimumHoursInSubsequentEngagement = penalty.MinimumHoursInSubsequentEngagements;
        }

        /// <summary>
        /// Only a real change is stored, echoed to the editor and marks the form dirty.
        /// </summary>
        public void SetIsPaidasLeaveOnPublicHoliday(bool value)
        {
            MinimumHoursPenalty penalty = new MinimumHoursPenalty(m_current);
            if (penalty.IsPaidAsLeaveOnPublicHoliday != value)
            {
                penalty.IsPaidAsLeaveOnPublicHoliday = value;
                m_view.MinimumHoursPerShiftPenaltyEditor.IsPaidAsLeaveOnPublicHoliday = value;
                RequiresSave = true;
            }
        }

        /// <summary>
        /// Unlike the broken-workday reader, this returns the rule as the wrapper gives it rather
        /// than a clone. Any period other than 1 or 2 reads the third rule.
        /// </summary>
        private PenaltyRule GetRule(int period, OvertimePenalty penalty)
        {
            if (period == 1)
            {
                return penalty.FirstRange;
            }
            else if (period == 2)
            {
                return penalty.SecondRange;
            }
            else
            {
                return penalty.ThirdRange;
            }
        }

        /// <summary>
        /// Writes separate clones to the penalty and the editor. Only periods 1, 2 and 3 are
        /// handled; any other value leaves both untouched.
        /// </summary>
        private void SetRule(int period, OvertimePenalty penalty, PenaltyRule newRule)
        {
            if (period == 1)
            {
                penalty.FirstRange = (PenaltyRule)newRule.Clone();
                m_view.OvertimePenaltyEditor.Rule1 = (PenaltyRule)newRule.Clone();
            }
            else if (period == 2)
            {
                penalty.SecondRange = (PenaltyRule)newRule.Clone();
                m_view.OvertimePenaltyEditor.Rule2 = (PenaltyRule)newRule.Clone();
            }
            else if (period == 3)
            {
                penalty.ThirdRange = (PenaltyRule)newRule.Clone();
                m_view.OvertimePenaltyEditor.Rule3 = (PenaltyRule)newRule.Clone();
            }
        }

        /// <summary>
        /// This setter and the next three overtime setters assign without validation and without
        /// updating the editor, and they mark the form dirty only on a real change.
        /// </summary>
        public void SetIsFixedRateLoading(bool isFixedRate)
        {
            OvertimePenalty penalty = new OvertimePenalty(m_current);
            if (penalty.IsRatePaidAsFixedAmount != isFixedRate)
            {
                penalty.IsRatePaidAsFixedAmount = isFixedRate;
                RequiresSave = true;
            }
        }

        public void SetMinimimumBreakTimeBetweenShifts(double minimumValue)
        {
            OvertimePenalty penalty = new OvertimePenalty(m_current);
            if (penalty.MinimimumBreakTimeBetweenShifts != minimumValue)
            {
                penalty.MinimimumBreakTimeBetweenShifts = minimumValue;
                RequiresSave = true;
            }
        }

        public void SetMinimimumBreakTimeBetweenShiftsNewRoster(double minimumValue)
        {
            OvertimePenalty penalty = new OvertimePenalty(m_current);
            if (penalty.MinimimumBreakTimeBetweenShiftsNewRoster != minimumValue)
            {
                penalty.MinimimumBreakTimeBetweenShiftsNewRoster = minimumValue;
                RequiresSave = true;
            }
        }

        public void SetSpread(double spread)
        {
            OvertimePenalty penalty = new OvertimePenalty(m_current);
            if (penalty.Spread != spread)
            {
                penalty.Spread = spread;
                RequiresSave = true;
            }
        }

        /// <summary>
        /// Processing instructions are enum values, so the rule is committed without validation.
        /// </summary>
        public void SetWorkingInstruction(int period, PenaltyRuleProcessingInstruction instruction)
        {
            OvertimePenalty penalty = new OvertimePenalty(m_current);
            PenaltyRule current = GetRule(period, penalty);

            if (current.ProcessingInstruction != instruction)
            {
                current.ProcessingInstruction = instruction;
                SetRule(period, penalty, current);
                RequiresSave = true;
            }
        }

        /// <summary>
        /// duration is a double, so the quarter-hour, 0 to 24 overload of ValidateHours applies.
        /// SetRule runs after a failed check too, refreshing the editor with the unchanged rule.
        /// </summary>
        public void SetWorkingDuration(int period, double duration)
        {
            OvertimePenalty penalty = new OvertimePenalty(m_current);
            PenaltyRule current = GetRule(period, penalty);
            if (current.Duration != duration)
            {
                if (ValidateHours(duration))
                {
                    current.Duration = duration;
                    RequiresSave = true;
                }
                SetRule(period, penalty, current);
            }
        }

        /// <summary>
        /// The loading uses the shared ±9999.99 bound; the rule is committed back even on failure,
        /// so the editor drops a rejected value.
        /// </summary>
        public void SetWorkingLoading(int period, double loading)
        {
            OvertimePenalty penalty = new OvertimePenalty(m_current);
            PenaltyRule current = GetRule(period, penalty);
            if (current.Loading != loading)
            {
                if (ValidateDouble("Loading", loading))
                {
                    current.Loading = loading;
                    RequiresSave = true;
                }
                SetRule(period, penalty, current);
            }
        }

        /// <summary>
        /// Public holidays disable the working-normal-hours option in the editor; any other day
        /// type enables it.
        /// </summary>
        public void SetPenaltyDayType(PenaltyDayType penaltyDayType)
        {
            OvertimePenalty penalty = new OvertimePenalty(m_current);
            if (penaltyDayType != penalty.PenaltyDayType)
            {
                penalty.PenaltyDayType = penaltyDayType;
                m_view.OvertimePenaltyEditor.PenaltyDayType = penalty.PenaltyDayType;
                m_view.OvertimePenaltyEditor.AllowWorkingNormalHours = (penalty.PenaltyDayType != PenaltyDayType.PublicHoliday);
                RequiresSave = true;
            }
        }

        /// <summary>
        /// Sets Monday to Friday together. The resulting day list is copied into whichever editor
        /// shows days for the current classification: overtime, special time, or otherwise applied
        /// shift loading. The form is marked dirty even if every day already had that state.
        /// </summary>
        public void SetWorkingWeekday(bool isWorking)
        {
            m_current.AddDay(DayOfWeek.Monday, isWorking);
            m_current.AddDay(DayOfWeek.Tuesday, isWorking);
            m_current.AddDay(DayOfWeek.Wednesday, isWorking);
            m_current.AddDay(DayOfWeek.Thursday, isWorking);
            m_current.AddDay(DayOfWeek.Friday, isWorking);

            if (m_current.PenaltyType.Classification == PenaltyClassification.OvertimeRemoval) m_view.OvertimePenaltyEditor.DaysToApply = new Collection<DayOfWeek>(m_current.DaysToApply);
            else if (m_current.PenaltyType.Classification == PenaltyClassification.SpecialTimeRemoval) m_view.SpecialTimePenaltyEditor.DaysToApply = new Collection<DayOfWeek>(m_current.DaysToApply);
            else m_view.AppliedShiftLoadingEditor.DaysToApply = new Collection<DayOfWeek>(m_current.DaysToApply);
            RequiresSave = true;

        }

        /// <summary>
        /// Saturday only, with the same editor routing as SetWorkingWeekday.
        /// </summary>
        public void SetWorkingSaturday(bool isWorking)
        {
            m_current.AddDay(DayOfWeek.Saturday, isWorking);
            if (m_current.PenaltyType.Classification == PenaltyClassification.OvertimeRemoval) m_view.OvertimePenaltyEditor.DaysToApply = new Collection<DayOfWeek>(m_current.DaysToApply);
            else if (m_current.PenaltyType.Classification == PenaltyClassification.SpecialTimeRemoval) m_view.SpecialTimePenaltyEditor.DaysToApply = new Collection<DayOfWeek>(m_current.DaysToApply);
            else m_view.AppliedShiftLoadingEditor.DaysToApply = new Collection<DayOfWeek>(m_current.DaysToApply);
            RequiresSave = true;
        }

        /// <summary>
        /// Sunday only, with the same editor routing as SetWorkingWeekday.
        /// </summary>
        public void SetWorkingSunday(bool isWorking)
        {
            m_current.AddDay(DayOfWeek.Sunday, isWorking);
            if (m_current.PenaltyType.Classification == PenaltyClassification.OvertimeRemoval) m_view.OvertimePenaltyEditor.DaysToApply = new Collection<DayOfWeek>(m_current.DaysToApply);
            else if (m_current.PenaltyType.Classification == PenaltyClassification.SpecialTimeRemoval) m_view.SpecialTimePenaltyEditor.DaysToApply = new Collection<DayOfWeek>(m_current.DaysToApply);
            else m_view.AppliedShiftLoadingEditor.DaysToApply = new Collection<DayOfWeek>(m_current.DaysToApply);
            RequiresSave = true;
        }

        /// <summary>
        /// All seven days at once, with the same editor routing and unconditional dirty flag.
        /// </summary>
        public void SetWorkingAll(bool isWorking)
        {
            m_current.AddDay(DayOfWeek.Monday, isWorking);
            m_current.AddDay(DayOfWeek.Tuesday, isWorking);
            m_current.AddDay(DayOfWeek.Wednesday, isWorking);
            m_current.AddDay(DayOfWeek.Thursday, isWorking);
            m_current.AddDay(DayOfWeek.Friday, isWorking);
            m_current.AddDay(DayOfWeek.Saturday, isWorking);
            m_current.AddDay(DayOfWeek.Sunday, isWorking);
            if (m_current.PenaltyType.Classification == PenaltyClassification.OvertimeRemoval) m_view.OvertimePenaltyEditor.DaysToApply = new Collection<DayOfWeek>(m_current.DaysToApply);
            else if (m_current.PenaltyType.Classification == PenaltyClassification.SpecialTimeRemoval) m_view.SpecialTimePenaltyEditor.DaysToApply = new Collection<DayOfWeek>(m_current.DaysToApply);
            else m_view.AppliedShiftLoadingEditor.DaysToApply = new Collection<DayOfWeek>(m_current.DaysToApply);
            RequiresSave = true;
        }


        #region HoursPerWeek Methods

        /// <summary>
        /// Hours per week has only periods 1 and 2; any other period yields null.
        /// </summary>
        private HoursPerWeekRange GetHoursRange(int period, HoursPerWeekPenalty penalty)
        {
            if (period == 1)
                return penalty.Range1;
            else if (period == 2)
                return penalty.Range2;
            else
                return null;
        }

        /// <summary>
        /// Any period other than 1 or 2 writes nothing. The view and the penalty each receive their
        /// own clone.
        /// </summary>
        private void SetHoursRange(int period, HoursPerWeekRange range, HoursPerWeekPenalty penalty)
        {
            if (period == 1)
            {
                m_view.HoursPerWeekEditor.Range1 = (HoursPerWeekRange)range.Clone();
                penalty.Range1 = (HoursPerWeekRange)range.Clone();
            }
            else if (period == 2)
            {
                m_view.HoursPerWeekEditor.Range2 = (HoursPerWeekRange)range.Clone();
                penalty.Range2 = (HoursPerWeekRange)range.Clone();
            }
        }

        /// <summary>
        /// Takes the range from the wrapper, edits it, then writes clones back to the editor and
        /// the penalty. The write-back happens even after a failed check, so the editor shows the
        /// stored loading.
        /// </summary>
        public void SetHoursPerWeekLoading(int period, double loading)
        {
            HoursPerWeekPenalty penalty = new HoursPerWeekPenalty(m_current);
            HoursPerWeekRange current = GetHoursRange(period, penalty);
            if (current.Loading != loading)
            {
                if (ValidateDouble("Loading", loading))
                {
                    current.Loading = loading;
                    RequiresSave = true;
                }
                SetHoursRange(period, current, penalty);
            }
        }

        /// <summary>
        /// Weekly hours must be quarter-hour steps from MinHoursPerWeek to MaxHoursPerWeek, that is
        /// 0 to 999. For example, 37.5 passes, and 38.2 is rejected by the increment rule.
        /// </summary>
        public void SetHoursPerWeekStart(int period, double start)
        {
            HoursPerWeekPenalty penalty = new HoursPerWeekPenalty(m_current);
            HoursPerWeekRange current = GetHoursRange(period, penalty);
            if (current.HoursFrom != start)
            {
                if (ValidateHours(start, MinHoursPerWeek, MaxHoursPerWeek))
                {
                    current.HoursFrom = start;
                    RequiresSave = true;
                }
                SetHoursRange(period, current, penalty);
            }
        }

        /// <summary>
        /// Same rules as SetHoursPerWeekStart, for the end of the range.
        /// </summary>
        public void SetHoursPerWeekEnd(int period, double end)
        {
            HoursPerWeekPenalty penalty = new HoursPerWeekPenalty(m_current);
            HoursPerWeekRange current = GetHoursRange(period, penalty);
            if (current.HoursTo != end)
            {
                if (ValidateHours(end, MinHoursPerWeek, MaxHoursPerWeek))
                {
                    current.HoursTo = end;
                    RequiresSave = true;
                }
                SetHoursRange(period, current, penalty);
            }
        }

        /// <summary>
        /// Both ranges must be defined. The second must then start where the first ends, or start
        /// at 0. For example, 0–38 followed by 38–60 is contiguous and 0–38 followed by 40–60 is
        /// not; a second range starting at 0 passes whatever the first range's end. Save calls this
        /// only for HoursPerWeek penalties.
        /// </summary>
        private bool IsHoursPerWeekContiguous()
        {
            HoursPerWeekPenalty penalty = new HoursPerWeekPenalty(m_current);
            HoursPerWeekRange firstRange = GetHoursRange(1, penalty);
            HoursPerWeekRange secondRange = GetHoursRange(2, penalty);

            if (!secondRange.IsDefined || !firstRange.IsDefined) return false; // must have 2 ranges and both must be configured
            else if (secondRange.IsDefined && !firstRange.IsDefined) return false;
            else return (((firstRange.HoursTo == secondRange.HoursFrom)) || (secondRange.HoursFrom == 0.0));

        }

        #endregion HoursPerWeek Methods

        /// <summary>
        /// Switching to Before requires the after-period to be under a normal working day. If the
        /// stored value fails ValidateNormalDayHours, which also sends its message, the period is
        /// reset to 0 in both the model and the editor; for example, 9 hours becomes 0.
        /// </summary>
        public void SetPeriodForAllowance(PeriodForAllowance newperiod)
        {
            MixedFunctionPenalty penalty = new MixedFunctionPenalty(m_current);
            if (newperiod != penalty.PeriodForAllowance)
            {
                penalty.PeriodForAllowance = newperiod;
                m_view.MixedFunctionPenaltyEditor.PeriodForAllowance = penalty.PeriodForAllowance;
                if (penalty.PeriodForAllowance == PeriodForAllowance.Before)
                {
                    if (!ValidateNormalDayHours(penalty.AfterAllowancePeriod))
                    {
                        penalty.AfterAllowancePeriod = 0;
                        m_view.MixedFunctionPenaltyEditor.AfterAllowancePeriod = 0;
                    }
                }
                RequiresSave = true;
            }
        }

        /// <summary>
        /// The quarter-hour check always applies; the below-8-hours limit applies only while the
        /// period is Before. For example, 9.5 is accepted for other periods but rejected under
        /// Before. The editor is reset to the stored value whenever a different value arrived.
        /// </summary>
        public void SetAfterAllowancePeriod(double hours)
        {
            MixedFunctionPenalty penalty = new MixedFunctionPenalty(m_current);
            if (penalty.AfterAllowancePeriod != hours)
            {
                bool isValid = ValidateHoursIncrement(hours);
                if (isValid)
                {
                    if (penalty.PeriodForAllowance == PeriodForAllowance.Before)
                    {
                        isValid = ValidateNormalDayHours(hours);
                    }
                    if (isValid)
                    {
                        penalty.AfterAllowancePeriod = hours;
                        RequiresSave = true;
                    }
                }
                m_view.MixedFunctionPenaltyEditor.AfterAllowancePeriod = penalty.AfterAllowancePeriod;
            }
        }

        /// <summary>
        /// This setter and the other break-time setters store without validation or an editor
        /// update, and mark the form dirty only on change.
        /// </summary>
        public void SetBreakTimeAllowanceAppliesAfter(double numberOfHours)
        {
            BreakTimePenalty penalty = new BreakTimePenalty(m_current);
            if (penalty.AllowanceAppliesAfterHours != numberOfHours)
            {
                penalty.AllowanceAppliesAfterHours = numberOfHours;
                RequiresSave = true;
            }
        }

        public void SetForMethod(BreakTimeForMethod forMethod)
        {
            BreakTimePenalty penalty = new BreakTimePenalty(m_current);
            if (penalty.ForMethod != forMethod)
            {
                penalty.ForMethod = forMethod;
                RequiresSave = true;
            }
        }

        public void SetForValue(double forValue)
        {
            BreakTimePenalty penalty = new BreakTimePenalty(m_current);
            if (penalty.ForValue != forValue)
            {
                penalty.ForValue = forValue;
                RequiresSave = true;
            }
        }

        public void SetBasedOn(BreakTimeBasedOnMethod basedOnMethod)
        {
            BreakTimePenalty penalty = new BreakTimePenalty(m_current);
            if (penalty.BasedOnMethod != basedOnMethod)
            {
                penalty.BasedOnMethod = basedOnMethod;
                RequiresSave = true;
            }
        }

        public void SetBasedOnValue(double basedOnValue)
        {
            BreakTimePenalty penalty = new BreakTimePenalty(m_current);
            if (penalty.BasedOnValue != basedOnValue)
            {
                penalty.BasedOnValue = basedOnValue;
                RequiresSave = true;
            }
        }

        /// <summary>
        /// Every assignment is copied to the view, so its save indicator matches the presenter's
        /// flag.
        /// </summary>
        public bool RequiresSave
        {
            get { return m_requiresSave; }
            set
            {
                m_requiresSave = value;
                m_view.RequiresSave = value;
            }
        }

        /// <summary>
        /// Does nothing unless there are unsaved changes and Validate passes. The record write and
        /// the wage award links share one TransactionScope. If any call throws, Complete is never
        /// reached, the scope rolls back when disposed, and RequiresSave stays true.
        /// </summary>
        public void Save()
        {
            if (RequiresSave)
            {
                if (Validate())
                {
                    using (TransactionScope ts = TransactionScopeBuilder.CreateDefault())
                    {
                        // An empty Id marks a penalty that was never stored, so it is created.
                        // After creation the view no longer allows the penalty type to change,
                        // matching how View and Edit show existing penalties.
                        if (m_current.Id != Guid.Empty)
                        {
                            m_mngr.Update(m_current.Id, m_current);
                        }
                        else
                        {
                            m_mngr.Create(m_current);
                            m_view.IsAllowedToChangePenaltyType = false;
                        }
                        // Links are rebuilt on every save. All existing links are removed, then
                        // recreated from the view's selection only when the limit option is on, so
                        // turning the option off leaves no links.
                        m_mngr.RemoveWageAwardLink(m_current.Id);
                        if (m_view.IsLimitedByWageAward)
                        {
                            // The selection is read from the view at save time; the presenter does
                            // not track it.
                            IEnumerable<WageAward> selected = m_view.SelectWageAwardList();
                            foreach (WageAward item in selected)
                            {
                                m_mngr.CreateWageAwardLink(m_current.Id, item.Id);
                            }
                        }
                        ts.Complete();
                    }
                    // Cleared only after the scope has completed and been disposed without an
                    // exception.
                    RequiresSave = false;
                }
            }
        }

        /// <summary>
        /// Checks stop at the first failure, so the user sees one message at a time. A name is
        /// required first, then a chosen type with a non-empty Id, then contiguous ranges for
        /// HoursPerWeek penalties.
        /// </summary>
        private bool Validate()
        {
            if (string.IsNullOrEmpty(m_current.Description))
            {
                m_view.SendValidationError("Please enter a name for this penalty");
                return false;
            }
            else if (m_current.PenaltyType.Id == Guid.Empty)
            {
                m_view.SendValidationError("Please choose a penalty type");
                return false;
            }
            else if (m_current.PenaltyType.Classification == PenaltyClassification.HoursPerWeek && !IsHoursPerWeekContiguous())
            {
                m_view.SendValidationError("Please review settings. Hours must be contiguous");
                return false;
            }
            else return true;
        }

        /// <summary>
        /// Higher-classification types are left out of the picker, and the current penalty's type
        /// is marked selected by matching Id.
        /// </summary>
        private void AddPenaltyTypes()
        {
            var types = m_ptManager.RetrieveList().Where(o => o.Classification != PenaltyClassification.HigherClassification);
            m_view.ClearPenaltyTypes();
            foreach (PenaltyType type in types)
            {
                m_view.AddPenaltyType(type, type.Id == m_current.PenaltyType.Id);
            }
        }

        /// <summary>
        /// Lists every wage award and ticks those whose Id appears in selected. An empty selection
        /// shows no ticks and turns the limit option off, which is how a new penalty starts.
        /// </summary>
        private void AddWageAward(IEnumerable<WageAward> selected)
        {
            Collection<WageAward> awards = m_wageAwardManager.RetrieveList();
            m_view.ClearWageAwards();

            foreach (WageAward wageAward in awards)
            {
                m_view.AddWageAward(wageAward, selected.Any(o => o.Id == wageAward.Id));
            }
            m_view.IsLimitedByWageAward = selected.Any();
        }

        /// <summary>
        /// Only the view holds this flag; Save reads it back from the view when rebuilding links.
        /// </summary>
        public void SetIsLimitedByWageAward(bool isLimited)
        {
            m_view.IsLimitedByWageAward = isLimited;
            RequiresSave = true;
        }

        /// <summary>
        /// Clears and fills the one editor that matches the classification, and hides the active
        /// checkbox for several classifications. Values are cloned or copied into the editor, so
        /// edits in the view do not reach the penalty directly. A classification with no case, such
        /// as HigherClassification, gets only the type comments.
        /// </summary>
        private void SetupEditor(Penalty penalty)
        {

            m_view.Comments = m_current.PenaltyType.Comments;
            switch (penalty.PenaltyType.Classification)
            {
                case PenaltyClassification.AppliedShiftLoading:
                    AppliedShiftLoadingPenalty loadingPenalty = new AppliedShiftLoadingPenalty(penalty);
                    m_view.AppliedShiftLoadingEditor.Clear();
                    m_view.AppliedShiftLoadingEditor.DaysToApply = new Collection<DayOfWeek>(loadingPenalty.DaysToApply);
                    m_view.AppliedShiftLoadingEditor.Range1 = (PenaltyLoadingRange)loadingPenalty.FirstRange.Clone();
                    break;
                case PenaltyClassification.MixedFunction:
                    m_view.IsActiveVisible = false;
                    MixedFunctionPenalty mixedFunctionPenalty = new MixedFunctionPenalty(penalty);
                    m_view.MixedFunctionPenaltyEditor.Clear();
                    m_view.MixedFunctionPenaltyEditor.PeriodForAllowance = mixedFunctionPenalty.PeriodForAllowance;
                    m_view.MixedFunctionPenaltyEditor.AfterAllowancePeriod = mixedFunctionPenalty.AfterAllowancePeriod;
                    break;
                case PenaltyClassification.BreakTime:
                    m_view.IsActiveVisible = false;
                    m_view.BreakTimePenaltyEditor.Clear();
                    BreakTimePenalty breakTimePenalty = new BreakTimePenalty(penalty);
                    m_view.BreakTimePenaltyEditor.For = breakTimePenalty.ForValue;
                    m_view.BreakTimePenaltyEditor.ForMethod = breakTimePenalty.ForMethod;
                    m_view.BreakTimePenaltyEditor.BasedOn = breakTimePenalty.BasedOnValue;
                    m_view.BreakTimePenaltyEditor.BasedOnMethod = breakTimePenalty.BasedOnMethod;
                    m_view.BreakTimePenaltyEditor.AllowanceAppliesAfterHours = breakTimePenalty.AllowanceAppliesAfterHours;
                    break;
                case PenaltyClassification.HeadcountRemoval:
                    // nothing to display
                    m_view.ClearEditors();
                    break;
                case PenaltyClassification.GeneralAllowance:
                    GeneralAllowancePenalty allowancePenalty = new GeneralAllowancePenalty(penalty);
                    m_view.GeneralAllowancePenaltyEditor.Clear();
                    // The checkbox values come from base Penalty fields on m_current, while type,
                    // rate and auto-calculation come through the wrapper. The lock state is
                    // applied last, so it can override the auto-calculate tick.
                    m_view.GeneralAllowancePenaltyEditor.IsApplyTax = m_current.IsProRataTax;
                    m_view.GeneralAllowancePenaltyEditor.IsEmployeeDeduction = m_current.IsDeduction;
                    m_view.GeneralAllowancePenaltyEditor.IsPaidIfGrossExceeded = m_current.IsPaidIfGrossExceeded;
                    m_view.GeneralAllowancePenaltyEditor.IsPaidWhenNotRostered = m_current.IsPaidIfNotRostered;
                    m_view.GeneralAllowancePenaltyEditor.IsSuperGuarentee = m_current.IsSuperGuarantee;
                    m_view.GeneralAllowancePenaltyEditor.IsIsExportedAsUnits = m_current.IsUnitsExportedAsDollarAmount;
                    m_view.GeneralAllowancePenaltyEditor.IsAutoCalculated = allowancePenalty.IsAutomaticallyCalculated;
                    m_view.GeneralAllowancePenaltyEditor.PenaltyAllowanceType = allowancePenalty.PenaltyAllowanceType;
                    m_view.GeneralAllowancePenaltyEditor.PenaltyAllowanceRate = allowancePenalty.PenaltyAllowanceRate;
                    SetGeneralAllowanceCheckBoxState(allowancePenalty);
                    break;
                case PenaltyClassification.BrokenWorkDay:
                    m_view.IsActiveVisible = false;
                    BrokenWorkdayPenalty workPenalty = new BrokenWorkdayPenalty(penalty);
                    m_view.BrokenworkdayPenaltyEditor.Clear();
                    m_view.BrokenworkdayPenaltyEditor.Broken1 = (PenaltyBrokenWorkDay)workPenalty.FirstBrokenRange.Clone();
                    m_view.BrokenworkdayPenaltyEditor.Broken2 = (PenaltyBrokenWorkDay)workPenalty.SecondBrokenRange.Clone();
                    m_view.BrokenworkdayPenaltyEditor.Broken3 = (PenaltyBrokenWorkDay)workPenalty.ThirdBrokenRange.Clone();

                    m_view.BrokenworkdayPenaltyEditor.CalculationMethod = workPenalty.CalculationMethod;
                    m_view.BrokenworkdayPenaltyEditor.IsPercentageOfBaseSalary = workPenalty.IsPaidAsPercentageOfBaseSalary;
                    break;
                case PenaltyClassification.HigherDuties:
                    m_view.IsActiveVisible = false;
                    HigherClassificationPenalty highPenalty = new HigherClassificationPenalty(penalty);
                    m_view.HigherDutiesPenaltyEditor.Clear();
                    m_view.HigherDutiesPenaltyEditor.HigherClassification = highPenalty.HigherClassification;
                    break;
                case PenaltyClassification.MinimumHoursPerShift:
                    MinimumHoursPenalty minimumHoursPenalty = new MinimumHoursPenalty(penalty);
                    m_view.MinimumHoursPerShiftPenaltyEditor.Clear();
                    m_view.MinimumHoursPerShiftPenaltyEditor.MinimumHoursInFirstEngagement = minimumHoursPenalty.MinimumHoursInFirstEngagement;
                    m_view.MinimumHoursPerShiftPenaltyEditor.MinimumHoursInSubsequentEngagement = minimumHoursPenalty.MinimumHoursInSubsequentEngagements;
                    m_view.MinimumHoursPerShiftPenaltyEditor.IsPaidAsLeaveOnPublicHoliday = minimumHoursPenalty.IsPaidAsLeaveOnPublicHoliday;
                    m_view.IsActiveVisible = false;
                    break;
                case PenaltyClassification.SpecialTimeRemoval:
                    SpecialTimePenalty specialTimePenalty = new SpecialTimePenalty(penalty);
                    m_view.SpecialTimePenaltyEditor.Clear();
                    m_view.SpecialTimePenaltyEditor.MinAllowanceIfEntireShiftNotWorked = specialTimePenalty.MinimumAllowanceIfEntireShiftNotWorked;
                    m_view.SpecialTimePenaltyEditor.MinAllowanceIfEntireShiftWorked = specialTimePenalty.MinimumAllowanceIfEntireShiftWorked;
                    m_view.SpecialTimePenaltyEditor.AllowancePerHour = specialTimePenalty.HourAllowance;
                    m_view.SpecialTimePenaltyEditor.AppliesFrom = specialTimePenalty.EncodeStartTime(DateTime.Today);
                    m_view.SpecialTimePenaltyEditor.AppliesTo = specialTimePenalty.EncodeEndTime(DateTime.Today);
                    m_view.SpecialTimePenaltyEditor.IsRoundupEnabled = specialTimePenalty.IsRoundupEnabled;
                    m_view.SpecialTimePenaltyEditor.PaymentMethod = specialTimePenalty.PaidMethod;
                    m_view.SpecialTimePenaltyEditor.DaysToApply = new Collection<DayOfWeek>(specialTimePenalty.DaysToApply);
                    m_view.SpecialTimePenaltyEditor.AddsToOrdinaryTimes = specialTimePenalty.AddToOrdinaryTimes;
                    break;
                case PenaltyClassification.HoursPerWeek:
                    m_view.IsActiveVisible = false;
                    HoursPerWeekPenalty hoursPerWeekPenalty = new HoursPerWeekPenalty(penalty);
                    m_view.HoursPerWeekEditor.Clear();
                    m_view.HoursPerWeekEditor.Range1 = (HoursPerWeekRange)hoursPerWeekPenalty.Range1.Clone();
                    m_view.HoursPerWeekEditor.Range2 = (HoursPerWeekRange)hoursPerWeekPenalty.Range2.Clone();
                    break;
                case PenaltyClassification.OvertimeRemoval:
                    m_view.IsActiveVisible = false;
                    OvertimePenalty overtimePenalty = new OvertimePenalty(penalty);
                    m_view.OvertimePenaltyEditor.Clear();
                    m_view.OvertimePenaltyEditor.DaysToApply = new Collection<DayOfWeek>(overtimePenalty.DaysToApply);
                    m_view.OvertimePenaltyEditor.PenaltyDayType = overtimePenalty.PenaltyDayType;
                    m_view.OvertimePenaltyEditor.Rule1 = (PenaltyRule)overtimePenalty.FirstRange.Clone();
                    m_view.OvertimePenaltyEditor.Rule2 = (PenaltyRule)overtimePenalty.SecondRange.Clone();
                    m_view.OvertimePenaltyEditor.Rule3 = (PenaltyRule)overtimePenalty.ThirdRange.Clone();
                    // Same public-holiday rule as SetPenaltyDayType.
                    m_view.OvertimePenaltyEditor.AllowWorkingNormalHours = (overtimePenalty.PenaltyDayType != PenaltyDayType.PublicHoliday);
                    m_view.OvertimePenaltyEditor.MinimimumBreakTimeBetweenShifts = overtimePenalty.MinimimumBreakTimeBetweenShifts;
                    m_view.OvertimePenaltyEditor.MinimimumBreakTimeBetweenShiftsNewRoster = overtimePenalty.MinimimumBreakTimeBetweenShiftsNewRoster;
                    m_view.OvertimePenaltyEditor.Spread = overtimePenalty.Spread;
                    m_view.OvertimePenaltyEditor.IsFixedRateLoading = overtimePenalty.IsRatePaidAsFixedAmount;
                    break;
            }
        }

        /// <summary>
        /// Only a different type Id triggers a change. ClearFields runs before SetupEditor, so the
        /// editor is filled from cleared values rather than those of the old type. The form is not
        /// marked dirty here.
        /// </summary>
        public void ChangePenaltyType(PenaltyType penaltyType)
        {
            if (m_current.PenaltyType.Id != penaltyType.Id)
            {
                m_current.PenaltyType = penaltyType;
                m_current.ClearFields();
                SetupEditor(m_current);
            }
        }

        /// <summary>
        /// Starts a new penalty with no wage awards selected and the type picker unlocked. The
        /// inner finally clears the picker after Display returns or throws, and the outer one
        /// detaches the presenter in every case. The returned Id is read after Display returns.
        /// </summary>
        public Guid Create()
        {
            m_view.AttachPresenter(this);
            try
            {
                m_current = new Penalty();
                AddPenaltyTypes();
                AddWageAward(new List<WageAward>());
                m_view.IsAllowedToChangePenaltyType = true;
                // Sets the view directly rather than through RequiresSave; the presenter's own
                // flag is not touched here.
                m_view.RequiresSave = false;
                try
                {
                    m_view.IsActiveVisible = false;
                    m_view.Display();
                }
                finally
                {
                    m_view.ClearPenaltyTypes();
                }
                return m_current.Id;
            }
            finally
            {
                m_view.DetachPresenter();
            }
        }

        /// <summary>
        /// Shared by View and Edit, which set ReadOnly first. A null m_current skips population and
        /// display but still detaches. The type editor is filled before the general fields, and
        /// RequiresSave is reset last so the setup does not leave the form marked dirty.
        /// </summary>
        private void DoDisplay()
        {
            m_view.AttachPresenter(this);
            try
            {
                if (m_current != null)
                {
                    m_view.IsActiveVisible = true;
                    AddPenaltyTypes();
                    AddWageAward(m_mngr.RetrieveAllowableWageAward(m_current));
                    // setup the specific editor
                    SetupEditor(m_current);
                    // general
                    m_view.Description = m_current.Description;
                    m_view.IsAllowedToChangePenaltyType = false;
                    m_view.IsActive = m_current.IsActive;
                    RequiresSave = false;
                    try
                    {
                        m_view.Display();
                    }
                    finally
                    {
                        m_view.ClearPenaltyTypes();
                    }
                }
            }
            finally
            {
                m_view.DetachPresenter();
            }
        }

        /// <summary>
        /// Loads the penalty from the manager and shows it read-only.
        /// </summary>
        public void View(Guid penaltyId)
        {
            m_current = m_mngr.Retrieve(penaltyId);
            m_view.ReadOnly = true;
            DoDisplay();
        }

        /// <summary>
        /// Same load as View, but editable; the type picker stays locked for existing penalties.
        /// </summary>
        public void Edit(Guid penaltyId)
        {
            m_current = m_mngr.Retrieve(penaltyId);
            m_view.ReadOnly = false;
            DoDisplay();
        }

        /// <summary>
        /// Disposes only the view; the managers passed to the constructor are left alone.
        /// </summary>
        public void Dispose()
        {
            m_view.Dispose();
        }

        #endregion Methods
    }
}
