/*
 * Bundles a clock span and three break spans, each a RosterTimeSpanDTO whose start and end are
 * strings.
 */
namespace Workforce.REST.DTO
{
    public class RosterDateTimeDTO
    {
        public RosterTimeSpanDTO Clock { get; set; }
        public RosterTimeSpanDTO Break1 { get; set; }
        public RosterTimeSpanDTO Break2 { get; set; }
        public RosterTimeSpanDTO Break3 { get; set; }
    }
}
