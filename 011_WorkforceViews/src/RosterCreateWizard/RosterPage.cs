/*
 * Gives each roster wizard page a fixed integer, with None as 0, so stored or cast values keep
 * their meaning.
 */
namespace Workforce.Views.RosterCreateWizard
{
    public enum RosterPage
    {
        None = 0,
        Type = 1,
        Source = 2,
        ExistingRoster = 3,
        Summary = 4,
        BaseRoster = 5
    }
}
