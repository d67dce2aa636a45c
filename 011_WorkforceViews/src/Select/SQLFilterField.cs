using System.Data;

namespace RENDALOR.Select
{
    /// <summary>
    /// A column of a selection: the table and field it is read from, its caption (Description),
    /// the width of its column in characters (FixedLength, at least MinimumFixedLength), and
    /// whether it is shown. Hidden fields are read too, so that the caller can take keys from the
    /// selected records; the key that identifies a record is marked as the default field.
    /// </summary>
    public class SQLFilterField
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public int MinimumFixedLength { get; set; }
        public int FixedLength { get; set; }
        public DbType FieldType { get; set; }
        public string DbField { get; set; }
        public string DbTable { get; set; }
        public bool Visible { get; set; }
        public bool IsDefaultField { get; set; }
    }
}
