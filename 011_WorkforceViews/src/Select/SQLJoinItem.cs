namespace RENDALOR.Select
{
    /// <summary>
    /// A table joined into a selection: Table1 is joined on Table1.Field1 = Table2.Field2.
    /// </summary>
    public class SQLJoinItem
    {
        public string Table1 { get; set; }
        public string Field1 { get; set; }
        public string Table2 { get; set; }
        public string Field2 { get; set; }
        public SQLJoinType JoinType { get; set; }
    }
}
