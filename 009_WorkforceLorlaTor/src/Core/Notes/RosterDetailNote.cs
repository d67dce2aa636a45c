/*
 * Turns one roster problem into a readable warning message and a short type label, both chosen by
 * switching on the inherited NoteType. Each note carries the roster detail it concerns, plus
 * whichever conflicting detail, leave date or penalty its type needs. The message reads only the
 * parts its type uses. ToString shows the label, and equality compares the ids of all four parts
 * on top of the base comparison.
 */
using System;
using System.Globalization;
using Workforce.LorlaTor.Core.Penalties;

namespace Workforce.LorlaTor.Core.Notes
{
    public class RosterDetailNote : Note
    {
        #region Constructor

        /// <summary>
        /// Every part is created up front, so the message code and Equals can dereference all four
        /// without null checks, even when a note type fills only one or two of them.
        /// </summary>
        public RosterDetailNote()
        {
            RosterDetail           = new RosterDetail();
            ConflictRosterDetail   = new RosterDetail();
            ConflictLeaveDate      = new CalendarEmployee();
            Penalty                = new Penalty();
        }

        #endregion

        #region Properties

        private RosterDetail _rosterDetail;

        public RosterDetail RosterDetail
        {
            get { return _rosterDetail; }
            set { _rosterDetail = value; }
        }

        /// <summary>
        /// Only the RosterOverlap message reads this, naming its area as the second clashing area.
        /// </summary>
        private RosterDetail _conflictRosterDetail;

        public RosterDetail ConflictRosterDetail
        {
            get { return _conflictRosterDetail; }
            set { _conflictRosterDetail = value; }
        }

        /// <summary>
        /// Only the LeaveOverlap message reads this, taking the date from its CalendarDate.
        /// </summary>
        private CalendarEmployee _conflictLeaveDate;

        public CalendarEmployee ConflictLeaveDate
        {
            get { return _conflictLeaveDate; }
            set { _conflictLeaveDate = value; }
        }

        /// <summary>
        /// Only the PenaltyPaid message reads this, using its Description.
        /// </summary>
        private Penalty _penalty;

        public Penalty Penalty
        {
            get { return _penalty; }
            set { _penalty = value; }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Builds the text for the current NoteType from the parts that type fills; the employee
        /// always comes from RosterDetail.
        /// </summary>
        protected override string GetWarningMessage()
        {
            switch (this.NoteType)
            {
                case NoteType.RosterOverlap:
                    return string.Format(CultureInfo.InvariantCulture,
                                         "{0} is scheduled in multiple ares for the same time: '{1}', and '{2}' for W/E: '{3}'",
                                         RosterDetail.Employee.ToString(),
                                         RosterDetail.Area.ToString(),
                                         ConflictRosterDetail.Area.ToString(),
                                         Weekending.ToShortDateString());


                case NoteType.Unavailable:
                    return string.Format(CultureInfo.InvariantCulture,
                                         "{0} is unavailable to work in area {1} on {2}", RosterDetail.Employee,
                                         RosterDetail.Area, RosterDetail.RosterDetailDate.ToShortDateString());

                case NoteType.LeaveOverlap:
                    return string.Format(CultureInfo.InvariantCulture,
                                         "{0} is scheduled for leave on {1}", RosterDetail.Employee,
                                         ConflictLeaveDate.CalendarDate.ToShortDateString());

                case NoteType.NotCurrent:
                    return string.Format(CultureInfo.InvariantCulture,
                                         "{0} does not have a current employment status", RosterDetail.Employee);

                case NoteType.PenaltyPaid:
                    return string.Format(CultureInfo.InvariantCulture,
                                         "{0} has been paid penalty '{1}' for a shift in area '{2}'", RosterDetail.Employee,
                                         Penalty.Description, RosterDetail.Area);
            }
            // Any note type not listed above gives an empty message rather than an error.
            return string.Empty;
        }

        /// <summary>
        /// Gives the short label for the same five note types the message handles; any other type
        /// gives an empty label.
        /// </summary>
        protected override string GetWarningType()
        {
            switch (this.NoteType)
            {
                case NoteType.RosterOverlap:
                    return "Roster Overlap";

                case NoteType.Unavailable:
                    return "Employee Unavailable";

                case NoteType.LeaveOverlap:
                    return "Leave Overlap";

                case NoteType.NotCurrent:
                    return "Not Current";

                case NoteType.PenaltyPaid:
                    return "Penalty Paid";
            }
            return string.Empty;
        }

        public override string ToString()
        {
            return GetWarningType();
        }

        /// <summary>
        /// Two notes match only when the base Note comparison succeeds, the other object is a
        /// RosterDetailNote, and all four parts agree.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (base.Equals(obj))
            {
                var otherRosterDetailNote = obj as RosterDetailNote;
                if (otherRosterDetailNote != null)
                {
                    // Parts that a note type leaves unset are compared too, so two notes on the
                    // same roster detail still differ if any of these ids or the leave date
                    // differ.
                    return (otherRosterDetailNote.RosterDetail.Id == this.RosterDetail.Id
                            && otherRosterDetailNote.ConflictRosterDetail.Id == this.ConflictRosterDetail.Id
                            && otherRosterDetailNote.ConflictLeaveDate.CalendarDate == this.ConflictLeaveDate.CalendarDate
                            && otherRosterDetailNote.Penalty.Id == this.Penalty.Id);
                }
            }

            return false;
        }

        /// <summary>
        /// Uses only the base hash, so notes that differ only in the four parts compared above
        /// share a hash code.
        /// </summary>
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        #endregion
    }
}
