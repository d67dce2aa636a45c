/*
 * Holds one roster detail entry as a mutable set of values: area and duty text, a date, a clock
 * span, three break spans, a shift length and three flags. Nothing here computes or validates;
 * callers set and read the properties directly.
 */
namespace Workforce.LorlaTor.Core
{
    using System;

    public class RosterDetailSummary
    {
        private string area;
        private string duty;
        /// <summary>
        /// The constructor leaves this unset, so it stays default(DateTime), which is
        /// DateTime.MinValue, until assigned.
        /// </summary>
        private DateTime rosterDetailDate;
        private RosterTimeSpan clock;
        private RosterTimeSpan break1;
        private RosterTimeSpan break2;
        private RosterTimeSpan break3;
        /// <summary>
        /// Nothing here derives this from Clock or the breaks, so it is zero until set and can
        /// disagree with them.
        /// </summary>
        private decimal shiftLength;
        /// <summary>
        /// All three flags start false.
        /// </summary>
        private bool untilRequired;
        private bool isActual;
        private bool isApproved;

        /// <summary>
        /// Gives each text field an empty string and each span its own new RosterTimeSpan, so a
        /// fresh object has no null members. The setters accept null, so this holds only until a
        /// caller assigns one.
        /// </summary>
        public RosterDetailSummary()
        {
            this.Area = string.Empty;
            this.Duty = string.Empty;
            this.Clock = new RosterTimeSpan();
            this.Break1 = new RosterTimeSpan();
            this.Break2 = new RosterTimeSpan();
            this.Break3 = new RosterTimeSpan();
        }

        public string Area
        {
            get { return this.area; }
            set { this.area = value; }
        }

        public string Duty
        {
            get { return this.duty; }
            set { this.duty = value; }
        }

        public DateTime RosterDetailDate
        {
            get { return this.rosterDetailDate; }
            set { this.rosterDetailDate = value; }
        }

        public RosterTimeSpan Clock
        {
            get { return this.clock; }
            set { this.clock = value; }
        }

        public RosterTimeSpan Break1
        {
            get { return this.break1; }
            set { this.break1 = value; }
        }

        public RosterTimeSpan Break2
        {
            get { return this.break2; }
            set { this.break2 = value; }
        }

        public RosterTimeSpan Break3
        {
            get { return this.break3; }
            set { this.break3 = value; }
        }

        public decimal ShiftLength
        {
            get { return this.shiftLength; }
            set { this.shiftLength = value; }
        }

        public bool UntilRequired
        {
            get { return this.untilRequired; }
            set { this.untilRequired = value; }
        }

        public bool IsActual
        {
            get { return this.isActual; }
            set { this.isActual = value; }
        }

        public bool IsApproved
        {
            get { return this.isApproved; }
            set { this.isApproved = value; }
        }
    }
}
