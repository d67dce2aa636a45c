/*
 * Mapping kinds; None is 0 and so is the default value.
 */
namespace Workforce.LorlaTor.Services.Solvevio
{
    public enum MappingType
    {
        None,
        User,
        Location,
        Site,
        RevenueGroup
    }
}
