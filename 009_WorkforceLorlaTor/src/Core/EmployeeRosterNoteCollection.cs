/*
 * Groups roster note details by employee id, with each employee's notes held in an
 * EmployeeRosterNote keyed by calendar day. AddDetail creates an employee's holder the first time
 * it sees that id.
 */
using System;
using System.Collections.Generic;

namespace Workforce.LorlaTor.Core
{
    public class EmployeeRosterNoteCollection
    {
        public void Clear()
        {
            mDetails.Clear();
        }

        /// <summary>
        /// For an unknown id this returns a new, empty holder that is not kept, so notes added to
        /// it never reach this collection.
        /// </summary>
        public EmployeeRosterNote Retrieve(Guid employeeId)
        {
            if (mDetails.ContainsKey(employeeId))
                return mDetails[employeeId];
            else
                return new EmployeeRosterNote(new SimpleEmployee { Id = employeeId });
        }

        public void AddDetail(Guid employeeId, RosterNoteDetail detail)
        {
            if (!mDetails.ContainsKey(employeeId))
                mDetails.Add(employeeId, new EmployeeRosterNote(new SimpleEmployee { Id = employeeId }));
            // Only the date part is used, so details at 09:00 and 17:00 on the same day share one
            // list.
            mDetails[employeeId].AddRosterNote(detail.RosterDetailDate.Date, detail);
        }

        private Dictionary<Guid, EmployeeRosterNote> mDetails = new Dictionary<Guid, EmployeeRosterNote>();

    }//end of class EmployeeRosterNoteCollection
}//end of namespace Workforce.LorlaTor.Core
