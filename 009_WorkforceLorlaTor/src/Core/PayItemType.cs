/*
 * The kind of a payroll activity (PayItemType table, keyed by Id and PayItemSubTargetId). The
 * constants are the ids of the kinds that the payroll engine writes for worked time: ordinary
 * hours 0 (OvertimeCalculator's normal hours) and overtime 1.
 */
namespace Workforce.LorlaTor.Core
{
    public class PayItemType
    {
        public const int Normal = 0;
        public const int Overtime = 1;
        public const int HoursUnder = 2;
        public const int RosterPattern = 6;

        public PayItemType()
        {
            Description = string.Empty;
        }

        public int Id { get; set; }

        public int PayItemSubTargetId { get; set; }

        public string Description { get; set; }

        public PayItemTypeCode TypeCode { get; set; }

        /// <summary>
        /// Whether the item is paid for the week ending rather than a day.
        /// </summary>
        public bool IsForWeekending { get; set; }

        public bool IsExported { get; set; }

        public PayItemSundryType SundryType { get; set; }

        public PayItemApprovalMode ApprovalMode { get; set; }

        public bool CanBeUnfinalised { get; set; }

        public override string ToString()
        {
            return Description;
        }
    }
}
