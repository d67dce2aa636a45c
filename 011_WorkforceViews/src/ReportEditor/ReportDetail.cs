/*
 * Holds what the report lists need about one report: its id, category and sub-category ids, name,
 * comments, the type that implements it and an executer string. Every field except the type can be
 * changed after construction.
 */
using System;
using ReportModel;

namespace Workforce.Views.ReportEditor
{
    public class ReportDetail
    {
        private string id;
        private string categoryId;
        private string subCategoryId;
        /// <summary>
        /// Name, qualified name, assembly name and comments start as empty strings; id and both
        /// category ids start null.
        /// </summary>
        private string name = string.Empty;
        private string qualifiedName = string.Empty;
        private string assemblyName = string.Empty;
        private string comments = string.Empty;
        private Type reportType;

        public ReportDetail()
        {
        }

        public ReportDetail(string id, string categoryId, string name, Type type, string comments, string subCategoryId)
        {
            Id = id;
            Name = name;
            Comments = comments;
            CategoryId = categoryId;
            reportType = type;
            SubCategoryId = subCategoryId;
        }

        /// <summary>
        /// Same as the six-argument constructor plus the executer; both presenters build their
        /// entries this way from a ReportAttribute.
        /// </summary>
        public ReportDetail(string id, string categoryId, string name, Type type, string comments, string subCategoryId, string executer)
            :this(id, categoryId, name, type, comments, subCategoryId)
        {
            Executer = executer;
        }

        private string executer;
        public string Executer
        {
            get => executer;
            set => executer = value;
        }

        /// <summary>
        /// Set only through the constructors, so it is null for an instance made with the
        /// parameterless one.
        /// </summary>
        public Type ReportType
        {
            get { return reportType; }
        }

        /// <summary>
        /// Held as a string. The batch presenter converts it with new Guid, which throws
        /// FormatException if it is not a valid GUID string.
        /// </summary>
        public string Id
        {
            get { return id; }
            set { id = value; }
        }

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        public string CategoryId
        {
            get { return categoryId; }
            set { categoryId = value; }
        }

        public string Comments
        {
            get { return comments; }
            set { comments = value; }
        }

        public string SubCategoryId
        {
            get { return subCategoryId; }
            set { subCategoryId = value; }
        }
    }
}
