/*
 * Area levels numbered from Group at 0 to CostCenter at 3.
 */
namespace Workforce.LorlaTor.Core
{
    public enum AreaType
    {
        Group = 0,
        Site = 1,
        Department = 2,
        CostCenter = 3,

        /// <summary>
        /// No area type; a search for this type accepts any area.
        /// </summary>
        None = -1,
        Region = 4,
        Shift = 5,
        Team = 6,
        RevenueGroup = 7,
        RevenueSource = 8,
    }
}
