namespace Workforce.LorlaTor.Services.PayrollEngine
{
    /// <summary>
    /// What a penalty calculator carries from one shift (or one day's part of a shift) of a day to
    /// the next: the ordinary hours paid so far, the hours of the shift's earlier parts, and the
    /// overtime range (sub target) the last calculation ended in, 0 for ordinary hours.
    /// </summary>
    public class ShiftState
    {
        public decimal NormalHours { get; set; }
        public decimal ShiftHours { get; set; }
        public int SubTarget { get; set; }
    }
}
