namespace Workforce.LorlaTor.Core
{
    /// <summary>
    /// A pay item of a payroll product, in one of its pay item categories.
    /// </summary>
    public class PayItem
    {
        public int Id { get; set; }

        public int CategoryId { get; set; }
    }
}
