namespace Workforce.LorlaTor.Core
{
    /// <summary>
    /// A kind of interface run (import or export) that audits are kept for.
    /// </summary>
    public class InterfaceType
    {
        public InterfaceType()
        {
            Description = string.Empty;
        }

        public int Id { get; set; }

        public string Description { get; set; }

        public override string ToString()
        {
            return Description;
        }
    }
}
