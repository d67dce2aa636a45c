/*
 * The summary of a site's rosters over a number of weeks, as IRosterManager builds it for the
 * roster summary view.
 */
namespace Workforce.LorlaTor.Core
{
    public class RosterSummary
    {
    }
}
