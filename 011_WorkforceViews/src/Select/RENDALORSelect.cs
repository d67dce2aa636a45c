using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text;
using RENDALOR.Database.Core;

namespace RENDALOR.Select
{
    /// <summary>
    /// A selection from the database that the user picks records from: the fields to read from the
    /// primary table and the tables joined to it, the conditions (each WhereClause entry is one
    /// condition, all must hold) and the order. RENDALORSelectPresenter shows it and leaves the
    /// records the user chose in SelectedRecords.
    /// </summary>
    public class RENDALORSelect
    {
        private List<SQLJoinItem> m_joins = new List<SQLJoinItem>();
        private List<SQLFilterField> m_fields = new List<SQLFilterField>();
        private List<string> m_whereClause = new List<string>();
        private List<string> m_orderBy = new List<string>();
        private List<SQLFilterResult> m_selectedRecords = new List<SQLFilterResult>();
        private SQLFilterField m_sortField;

        public DbConnection Connection { get; set; }
        public string Caption { get; set; }
        public string Description { get; set; }
        public bool AllowMultiSelect { get; set; }
        public string PrimaryTable { get; set; }

        /// <summary>
        /// Whether a search text is looked for in every shown text field, rather than only in the
        /// first one.
        /// </summary>
        public bool SearchAllFields { get; set; }

        public bool SortDescending { get; set; }

        public List<SQLJoinItem> Joins
        {
            get { return m_joins; }
        }

        public List<SQLFilterField> Fields
        {
            get { return m_fields; }
        }

        public List<string> WhereClause
        {
            get { return m_whereClause; }
        }

        public List<string> OrderBy
        {
            get { return m_orderBy; }
        }

        public List<SQLFilterResult> SelectedRecords
        {
            get { return m_selectedRecords; }
        }

        /// <summary>
        /// Sorts the records on the field with this Id (ascending, or descending when
        /// SortDescending is set), before the OrderBy entries.
        /// </summary>
        public void Sort(int fieldId)
        {
            m_sortField = m_fields.FirstOrDefault(o => o.Id == fieldId);
        }

        /// <summary>
        /// Reads the records of the selection; with a search text, only those whose searched
        /// fields contain it.
        /// </summary>
        public List<SQLFilterResult> Retrieve(string search)
        {
            if (Connection == null) throw new InvalidOperationException("No connection to select from");

            var results = new List<SQLFilterResult>();
            bool opened = Connection.State != ConnectionState.Open;
            if (opened) Connection.Open();
            try
            {
                using (DbCommand command = Connection.CreateDefaultCommand())
                {
                    var conditions = new List<string>(m_whereClause);
                    var searched = m_fields.Where(o => o.Visible && o.FieldType == DbType.String);
                    if (!SearchAllFields) searched = searched.Take(1);
                    if (!String.IsNullOrEmpty(search) && searched.Any())
                    {
                        conditions.Add(String.Join(" OR ", searched.Select(o => Column(o) + " LIKE @search").ToArray()));
                        command.CreateParameter("@search", DbType.String, "%" + search + "%");
                    }
                    command.CommandText = BuildSql(conditions);

                    using (DbDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            var result = new SQLFilterResult();
                            for (int i = 0; i < m_fields.Count; i++)
                            {
                                result.Add(m_fields[i], reader.IsDBNull(i) ? null : reader.GetValue(i));
                            }
                            results.Add(result);
                        }
                    }
                }
            }
            finally
            {
                if (opened) Connection.Close();
            }
            return results;
        }

        private static string Column(SQLFilterField field)
        {
            return String.IsNullOrEmpty(field.DbTable) ? field.DbField : field.DbTable + "." + field.DbField;
        }

        private string BuildSql(IEnumerable<string> conditions)
        {
            var sql = new StringBuilder("SELECT ");
            sql.Append(String.Join(", ", m_fields.Select(o => Column(o)).ToArray()));
            sql.Append(" FROM ").Append(PrimaryTable);
            foreach (SQLJoinItem join in m_joins)
            {
                sql.AppendFormat(" INNER JOIN {0} ON {0}.{1} = {2}.{3}", join.Table1, join.Field1, join.Table2, join.Field2);
            }
            if (conditions.Any())
            {
                sql.Append(" WHERE (").Append(String.Join(") AND (", conditions.ToArray())).Append(")");
            }
            var order = new List<string>();
            if (m_sortField != null) order.Add(Column(m_sortField) + (SortDescending ? " DESC" : " ASC"));
            order.AddRange(m_orderBy);
            if (order.Count != 0)
            {
                sql.Append(" ORDER BY ").Append(String.Join(", ", order.ToArray()));
            }
            return sql.ToString();
        }
    }
}
