/*
 * Lists the roster sources; New is the default value, 0.
 */
namespace Workforce.Views.RosterCreateWizard
{
    public enum RosterSource
    {
        New,
        Shift,
        TemplateRoster,
        ExistingRoster
    }
}
