using System;

namespace ReportModel
{
    /// <summary>
    /// Marks a class of the reports assembly (Workforce.Reports.dll) as a report: its id, the
    /// category and sub-category it is listed under, its name (Description) and comment, the
    /// SecurityFlag that a user needs to see it, whether it can go into a report batch, and what
    /// runs it (Executer).
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class ReportAttribute : Attribute
    {
        public string Guid { get; set; }
        public string CategoryGuid { get; set; }
        public string SubCategoryGuid { get; set; }
        public string Description { get; set; }
        public string Comment { get; set; }
        public string Executer { get; set; }
        public int SecurityBit { get; set; }
        public bool IsExportable { get; set; }
    }
}
