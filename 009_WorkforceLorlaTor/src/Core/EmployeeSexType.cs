namespace Workforce.LorlaTor.Core
{
    /// <summary>
    /// The values of Employee.Sex.
    /// </summary>
    public static class EmployeeSexType
    {
        public const int Female = 0;
        public const int Male = 1;
    }
}
