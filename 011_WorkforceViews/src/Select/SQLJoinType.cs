namespace RENDALOR.Select
{
    /// <summary>
    /// How a joined table is joined to the tables before it.
    /// </summary>
    public enum SQLJoinType
    {
        Inner = 0
    }
}
