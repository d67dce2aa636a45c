/*
 * Names the security flags that the area, department and cost centre screens check, as the
 * SecurityFlag numbers that SecurityManager.HasAccessTo takes.
 */
namespace Workforce.LorlaTor.Core
{
    public static class FunctionList
    {
        public const int AddArea = SecurityFlag.AdminDepartmentsAdd;
        public const int UpdateArea = SecurityFlag.AdminDepartmentsEdit;
    }
}
