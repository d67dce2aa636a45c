/*
 * Turns active general-allowance penalties on an employee type into payroll pay items for a single
 * roster detail. RetrievePenalties picks the applicable penalties. For each one the caller passes
 * to Calculate, the penalty is wrapped as a GeneralAllowancePenalty and one PayrollActivity is
 * built, attached to the detail through AddPayroll and also returned. The day-level overload, the
 * overriding classifications and the overwritten standard wage penalties all return empty lists,
 * so allowances come only from the per-detail path.
 */
namespace Workforce.LorlaTor.Services.PayrollEngine
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Workforce.LorlaTor.Core;
    using Workforce.LorlaTor.Core.Penalties;

    public class GeneralAllowanceShiftCalculator :
        IShiftPenaltyCalculator
    {
        /// <summary>
        /// Creates a fresh state so that PreviousShiftState is not null straight after
        /// construction.
        /// </summary>
        public GeneralAllowanceShiftCalculator()
        {
            PreviousShiftState = new ShiftState();
        }

        /// <summary>
        /// Always false, because allowances are priced on the detail's own date and are not divided
        /// across days.
        /// </summary>
        public bool IsSplitEachDay
        {
            get { return false; }
        }

        /// <summary>
        /// Gets or sets the shift state of the last shift calculation.
        /// </summary>
        /// <value>The state of the previous shift.</value>
        public ShiftState PreviousShiftState { get; set; }

        public IEnumerable<PenaltyClassification> RetrieveOveridingClassifications()
        {
            return new List<PenaltyClassification>();
        }
        public IEnumerable<Guid> OverwrittenStandardWagesPenalties
        {
            get
            {
                return new List<Guid>();
            }
        }

        /// <summary>
        /// Keeps penalties that are active, classified as general allowance, have Field1 of 0 or 1
        /// and have Field3 of 1. The calendar, time span and day type arguments play no part in the
        /// filter.
        /// </summary>
        public IEnumerable<Penalty> RetrievePenalties(CalendarPublic publicCalendar, RosterTimeSpan timespan, WorkingHoursCategory standardDayType, EmployeeTypeClassification classification)
        {
            return classification.EmployeeType.Penalties
                .Where(o => o.IsActive && o.PenaltyType.Classification
                    == PenaltyClassification.GeneralAllowance && (o.Field1 == 0 || o.Field1 == 1) && o.Field3 == 1);
        }

        private static IEnumerable<PayrollActivity> Calculate(PayrollDetail detail, GeneralAllowancePenalty penalty)
        {
            List<PayrollActivity> records = new List<PayrollActivity>();

            PayrollActivity workPayitem = new PayrollActivity();

            workPayitem.Employee.Id = detail.PayrollDate.PayrollEmployee.Employee.Id;
            workPayitem.Area.Id = detail.Area.Id;
            workPayitem.RosterId = detail.RosterId;
            workPayitem.RosterDetailId = detail.RosterDetailId;

            workPayitem.WageClassification = detail.WageClassificationId;
            workPayitem.EmployeeTypeWageRateId = detail.EmployeeTypeWageRateId;

            // From and To are both the roster detail date, so each item covers one day.
            workPayitem.ApplicableFrom = detail.RosterDetailDate;
            workPayitem.ApplicableTo = detail.RosterDetailDate;

            // Per-hour loadings are paid on the detail's total hours, and any other allowance type
            // is paid once. For example, a 2.50 per-hour loading on a 7.5 hour detail gives 7.5
            // units at 2.50.
            if (penalty.PenaltyAllowanceType == PenaltyAllowanceType.LoadingPerHour)
            {
                workPayitem.PayItemUnits = detail.TotalHours;
            }
            else
            {
                workPayitem.PayItemUnits = 1;
            }
            workPayitem.PayItemRate = (decimal)penalty.PenaltyAllowanceRate;

            workPayitem.Classification = PenaltyClassification.GeneralAllowance;
            workPayitem.ActualIndicator =
                detail.PayrollDate.PayrollEmployee.Container.CostType == CostType.Actual;
            workPayitem.Description = penalty.Description;
            workPayitem.PenaltyId = penalty.Id;
            workPayitem.PayItemType.Id = 4;
            workPayitem.ProcessRecord = 1;
            // The item is recorded on the detail here as well as returned to the caller.
            detail.AddPayroll(workPayitem);

            records.Add(workPayitem);

            return records;
        }

        public IEnumerable<PayrollActivity> Calculate(PayrollDetail detail, Penalty penalty)
        {
            return Calculate(detail, new GeneralAllowancePenalty(penalty));
        }

        public IEnumerable<PayrollActivity> Calculate(PayrollDate payrollDate, Penalty penalty)
        {
            return new List<PayrollActivity>();
        }
    }
}
