/*
 * Roster cycle lengths, each tagged with a StringValue label such as Fortnight.
 */
namespace Workforce.LorlaTor.Core
{
    public enum RosterCycle
    {
        [StringValue("Week")]
        Weekly = 0,
        [StringValue("Fortnight")]
        Fortnightly = 1,
        [StringValue("Month")]
        Monthly = 2,
        [StringValue("Week")]
        OneWeek = Weekly,
        [StringValue("Fortnight")]
        TwoWeeks = Fortnightly,
        [StringValue("Month")]
        FourWeeks = Monthly,
    }
}
