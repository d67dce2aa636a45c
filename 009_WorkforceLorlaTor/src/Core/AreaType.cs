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
    }
}
