/*
 * Warning note about one employee who is scheduled over or under their preferred weekly hours.
 * NoteType chooses both the warning type and the message text, and equality adds the employee's Id
 * to the base comparison.
 */
using System.Globalization;

namespace Workforce.LorlaTor.Core.Notes
{
    public class EmployeeNote : Note
    {
        public EmployeeNote()
        {
            Employee = new SimpleEmployee();
        }

        public SimpleEmployee Employee { get; set; }

        public override string ToString()
        {
            return GetWarningType();
        }

        protected override string GetWarningType()
        {
            // Only the over and under preferred-hours types have wording here and in the message.
            // Any other NoteType yields an empty string.
            switch (NoteType)
            {
                case NoteType.OverPreferredHours:
                    return "Over Preferred Hours";

                case NoteType.UnderPreferredHours:
                    return "Under Preferred Hours";

                default:
                    return string.Empty;
            }
        }

        protected override string GetWarningMessage()
        {
            switch (NoteType)
            {
                case NoteType.OverPreferredHours:
                    return string.Format(CultureInfo.InvariantCulture, "{0} weekly hours is currently scheduled to work over their preferred hours for the W/E:{1}", Employee, Weekending.ToShortDateString());

                case NoteType.UnderPreferredHours:
                    return string.Format(CultureInfo.InvariantCulture, "{0} weekly hours is currently scheduled to work under their preferred hours for the W/E:{1}", Employee, Weekending.ToShortDateString());

                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Equal only when the base fields match and the other object is also an EmployeeNote for
        /// the same Employee.Id. An object that passes the base test but belongs to another Note
        /// subclass gives false.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (base.Equals(obj)) // note base comparison
            {
                EmployeeNote sn = obj as EmployeeNote;
                if (sn != null)
                    return sn.Employee.Id == Employee.Id;
            }
            return false;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }

}
