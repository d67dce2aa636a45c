using log4net;
using System;

namespace Workforce.LorlaTor.Core.Extensions
{
    public static class CalendarEmployeeExtensions
    {
        static readonly ILog log = log4net.LogManager.GetLogger(typeof(CalendarEmployeeExtensions));

        // Calculate Leave Hours
        // Leave on a full day basis is flawed within the system, calculating on the calendar employee basis handles leave correctly
        // However we need to update the EmployeeCalendar LeaveHours when changes are made else the business intelligence covers are incorrect
        // This method will handle the actual calculation for leave given a calendar employee get / set on save
        public static decimal CalculateLeaveHours(this CalendarEmployee source)
        {
            try
            {
                var startTime = source.NotAvailable.StartTime;
                var endTime = source.NotAvailable.EndTime;

                var start = DateUtilities.EncodeTime(source.CalendarDate, source.NotAvailable.StartTime);
                var end = DateUtilities.EncodeTime(source.CalendarDate, source.NotAvailable.EndTime);
                source.LeaveHours = Convert.ToDecimal(end.Subtract(start).TotalHours);
            }
            catch (Exception e)
            {                
                // Nothing we can really do here, just let the record get saved
                log.Warn(e.Message, e);
            }
            
            return source.LeaveHours;
        }
    }
}
