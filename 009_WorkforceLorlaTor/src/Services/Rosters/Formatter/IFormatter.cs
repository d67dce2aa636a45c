/*
 * Builds roster export output through paired Start and End calls. The pairs cover document,
 * header, title, body, employee, day of week, day-of-week header, payroll date and payroll detail,
 * with Footer unpaired. MimeType names the output format.
 */
using System;

using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services.PayrollEngine;

namespace Workforce.LorlaTor.Services.Rosters.Formatter
{
   public interface IFormatter
   {
       /// <summary>
       /// This yields the RosterExportData that ITransport.Send accepts.
       /// </summary>
       RosterExportData Build();
       void         Reset();
       void         EndDayOfWeek();
       void         EndDocument();
       void         EndEmployee();
       void         EndHeader();
       void         EndBody();
       void         EndPayrollDetail();
       void         Footer();
       void         StartDayOfWeek(DayOfWeek dayOfWeek);
       void         StartDocument();
       void         StartBody();
       void         StartEmployee(Employee employee);
       void         StartHeader(DateTime weekending, string venueName);
       void         StartPayrollDetail(PayrollDetail detail);
       void         StartDayOfWeekHeader();
       void         EndDayOfWeekHeader();
       void         StartPayrollDate(PayrollDate payrollDate);
       void         EndPayrollDate();
       void         StartTitle();
       void         EndTitle();

       string       MimeType
       {
           get;
       }
   }
}
