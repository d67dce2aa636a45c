/*
 * Warning note for a site, with wording only for the case where actual revenue has not been
 * entered for a week. Equality adds the site's Id to the base comparison.
 */
using System;
using System.Globalization;

namespace Workforce.LorlaTor.Core.Notes
{
    public class RevenueNote : Note
    {
        public RevenueNote()
        {
            Site = new SimpleArea();
        }
        public SimpleArea Site { get; set; }

        public override string ToString()
        {
            return GetWarningType();
        }

        /// <summary>
        /// Any NoteType other than ActualRevenueNotSpecified falls back to the generic type text,
        /// and GetWarningMessage returns an empty string for it.
        /// </summary>
        protected override string GetWarningType()
        {
            if (NoteType == NoteType.ActualRevenueNotSpecified)
                return "Actual Revenue Not Specified";
            else
                return "Revenue Warning";
        }

        protected override string GetWarningMessage()
        {
            if (NoteType == NoteType.ActualRevenueNotSpecified)
            {
                return string.Format(CultureInfo.InvariantCulture, "Actual Revenue has not been specified for W/E: {0} for Site {1}",
                                     Weekending.ToShortDateString(), Site);
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Equal only when the base fields match and the other object is a RevenueNote for the same
        /// Site.Id.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (base.Equals(obj)) // note base comparison
            {
                RevenueNote sn = obj as RevenueNote;
                if (sn != null)
                {
                    return sn.Site.Id == Site.Id
                    && sn.NoteType == NoteType;
                }
            }

            return false;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }

}
