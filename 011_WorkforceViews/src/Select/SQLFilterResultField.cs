using System;

namespace RENDALOR.Select
{
    /// <summary>
    /// The value of one field in a selected record; null where the database holds NULL.
    /// </summary>
    public class SQLFilterResultField
    {
        public SQLFilterResultField(SQLFilterField field, object value)
        {
            Field = field;
            Value = value;
        }

        public SQLFilterField Field { get; private set; }

        public object Value { get; private set; }

        public override string ToString()
        {
            return Convert.ToString(Value);
        }
    }
}
