using System;
using System.Collections.Generic;
using System.Linq;

namespace RENDALOR.Select
{
    /// <summary>
    /// One record of a selection: a value for each field of the selection, in field order.
    /// </summary>
    public class SQLFilterResult
    {
        private List<SQLFilterResultField> m_fields = new List<SQLFilterResultField>();

        public void Add(SQLFilterField field, object value)
        {
            m_fields.Add(new SQLFilterResultField(field, value));
        }

        public IEnumerable<SQLFilterResultField> Fields
        {
            get { return m_fields; }
        }

        /// <summary>
        /// The value of the field with this Name, or else with this DbField (case is ignored);
        /// null when the selection has no such field.
        /// </summary>
        public SQLFilterResultField FieldByName(string name)
        {
            return m_fields.FirstOrDefault(o => String.Equals(o.Field.Name, name, StringComparison.OrdinalIgnoreCase))
                ?? m_fields.FirstOrDefault(o => String.Equals(o.Field.DbField, name, StringComparison.OrdinalIgnoreCase));
        }
    }
}
