/*
 * Defines the Site, Department and Area grouping levels as fixed codes, with None as zero.
 */
namespace Workforce.LorlaTor.Core
{
    public enum OrgGroupingLevel
    {
        None = 0,
        Site = 38,
        Department = 39,
        Area = 40,
    }
}
