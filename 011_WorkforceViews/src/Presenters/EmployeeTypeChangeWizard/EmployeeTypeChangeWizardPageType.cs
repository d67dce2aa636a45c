/*
 * Lists three wizard page kinds, numbered 0 to 2 in declaration order.
 */
namespace Workforce.Views.Presenters.EmployeeTypeChangeWizard
{
    public enum EmployeeTypeChangeWizardPageType
    {
        SelectApplicableWageAward,
        SelectNewEmployeeType,
        ApplyChanges
    }
}
