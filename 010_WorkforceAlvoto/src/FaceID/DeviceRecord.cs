/*
 * Holds one audit record from the clock: when it was written, whose punch it was, and the work
 * code and work status numbers attached to it.
 */
using System;

namespace Workforce.Alvoto.FaceID
{
    public class DeviceRecord 
    {
        private DateTime m_recordTime;
        private User m_user;
        private int m_workCode;
        private int m_workStatus;
 
        public DeviceRecord()
        {
            m_recordTime = DateTime.MinValue;
            // User starts as a new User object rather than null, and both numbers start at 0.
            m_user = new User();
            m_workCode = 0;
            m_workStatus = 0;
        }
        
        public DateTime RecordTime
        {
            get{return m_recordTime;}
            set{m_recordTime = value;}
        }
        
        public User User
        {
            get{return m_user;}
            set{m_user = value;}
        }

        public int WorkCode
        {
            get{return m_workCode;}
            set{m_workCode = value;}
        }

        public int WorkStatus
        {
            get{return m_workStatus;}
            set{m_workStatus = value;}
        }
    }
}
