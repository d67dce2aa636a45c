/*
 * Holds a compact view of one roster entry: its id, date, area name, actual times and owning
 * roster id.
 */
using System;

namespace Workforce.LorlaTor.Core
{
    public class RosterNoteDetail
    {
        /// <summary>
        /// Every field gets a default (an empty Guid, DateTime.MinValue, a new RosterTimeSpan or an
        /// empty string), so no property reads as null on a new instance.
        /// </summary>
        public RosterNoteDetail()
        {
            Id = Guid.Empty;
            RosterDetailDate = DateTime.MinValue;
            Actual = new RosterTimeSpan();
            Area = string.Empty;
            RosterId = Guid.Empty;
        }

        private Guid _id;
        public Guid Id
        {
            get { return _id; }
            set { _id = value; }
        }

        private DateTime _rosterDetailDate;
        public DateTime RosterDetailDate
        {
            get { return _rosterDetailDate; }
            set { _rosterDetailDate = value; }
        }

        private RosterTimeSpan _actual;
        public RosterTimeSpan Actual
        {
            get { return _actual; }
            set { _actual = value; }
        }

        private string _area;
        public string Area
        {
            get { return _area; }
            set { _area = value; }
        }

        private Guid _rosterId;
        public Guid RosterId
        {
            get { return _rosterId; }
            set { _rosterId = value; }
        }
    }
}
