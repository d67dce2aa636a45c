using System;

namespace Workforce.LorlaTor.Services.PayrollInterfaces.Reckon
{
    /// <summary>
    /// One time activity (TIMEACT) of a Reckon IIF file: the employee, payroll item, job (project)
    /// and duration (h:mm) worked on a date.
    /// </summary>
    public class ReckonExportRecord
    {
        public ReckonExportRecord()
        {
            RecordType = string.Empty;
            JobNumber = string.Empty;
            Emp = string.Empty;
            Item = string.Empty;
            PItem = string.Empty;
            Duration = string.Empty;
            Proj = string.Empty;
            Note = string.Empty;
            XFerToPayroll = string.Empty;
            BillingStatus = string.Empty;
        }

        public string RecordType { get; set; }
        public DateTime Date { get; set; }
        public string JobNumber { get; set; }
        public string Emp { get; set; }
        public string Item { get; set; }
        public string PItem { get; set; }
        public string Duration { get; set; }
        public string Proj { get; set; }
        public string Note { get; set; }
        public string XFerToPayroll { get; set; }
        public string BillingStatus { get; set; }
    }
}
