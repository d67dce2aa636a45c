/*
 * Lists three roster kinds; Roster is the default value, 0.
 */
namespace Workforce.Views.RosterCreateWizard
{
    public enum RosterType
    {
        Roster,
        Shift,
        RosterTemplate
    }
}
