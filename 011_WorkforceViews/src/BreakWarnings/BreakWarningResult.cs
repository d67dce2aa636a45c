/*
 * Names the three possible results of a break warning: None, Ignore and Force.
 */
namespace Workforce.Views.BreakWarnings
{
    public enum BreakWarningResult
    {
        None,
        Ignore,
        Force
    }
}
