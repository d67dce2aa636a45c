/*
 * A public holiday calendar. Calendars form a tree through SuperCalendarId; Children holds the
 * calendars below this one. Clone copies the list of children but not the children themselves.
 */
using System;
using System.Collections.ObjectModel;

namespace Workforce.LorlaTor.Core
{
    public class Calendar : ICloneable, IIdentifiable
    {
        private Collection<Calendar> children = new Collection<Calendar>();

        public Calendar() : this(Guid.Empty, string.Empty, Guid.Empty)
        {
        }

        public Calendar(Guid id) : this(id, string.Empty, Guid.Empty)
        {
        }

        public Calendar(Guid id, string description, Guid superCalendarId)
        {
            Id = id;
            Description = description;
            SuperCalendarId = superCalendarId;
        }

        public Guid Id { get; set; }
        public string Description { get; set; }
        public Guid SuperCalendarId { get; set; }

        public Collection<Calendar> Children
        {
            get { return children; }
        }

        public object Clone()
        {
            Calendar calendar = (Calendar)MemberwiseClone();
            calendar.children = new Collection<Calendar>(new System.Collections.Generic.List<Calendar>(children));
            return calendar;
        }
    }
}
