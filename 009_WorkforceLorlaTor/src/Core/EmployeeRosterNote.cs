using System;
using System.Collections.Generic;

namespace Workforce.LorlaTor.Core
{
    public class EmployeeRosterNote
    {
        public EmployeeRosterNote(SimpleEmployee employee)
        {
            mEmployee = employee;
        }

        public void Clear()
        {
            mDetails.Clear();
        }

        public IEnumerable<RosterNoteDetail> RetrieveNotes(DateTime forDate)
        {
            DateTime searchDate = forDate.Date;
            if (mDetails.ContainsKey(searchDate))
                return mDetails[searchDate];
            else
                return new List<RosterNoteDetail>();
        }

        /// <summary>
        /// Adds a note to the dictionary of rostered notes.
        /// Note these should only be rostered ones ( as it uses rosterdetaildate
        /// </summary>
        public void AddRosterNote(DateTime forDate, RosterNoteDetail detail)
        {
            DateTime searchDate = forDate.Date;
            if (!mDetails.ContainsKey(searchDate))
                mDetails.Add(searchDate, new List<RosterNoteDetail>());
            List<RosterNoteDetail> forList = mDetails[searchDate];
            forList.Add(detail);
        }

        private SimpleEmployee mEmployee;
        private Dictionary<DateTime, List<RosterNoteDetail>> mDetails = new Dictionary<DateTime, List<RosterNoteDetail>>();
    }//end of class EmployeeRosterNote

    
}//end of namespace Workforce.LorlaTor.Core
