/*
 * A described start–end span whose ends are strings, not DateTime or TimeSpan, plus a paid flag.
 */
namespace Workforce.REST.DTO
{
    public class RosterTimeSpanDTO
    {
        public string Description { get; set; }
        public string Start { get; set; }
        public string End { get; set; }
        public bool IsPaid { get; set; }        
    }
}
