using System;

namespace REST.Tests
{
    /// <summary>Ids in stubs/WorkforceApi/sample-data.json.</summary>
    public static class SampleData
    {
        public static readonly Guid Group = new Guid("10000000-0000-0000-0000-000000000001");
        public static readonly Guid Site = new Guid("20000000-0000-0000-0000-000000000001");
        public static readonly Guid Department = new Guid("20000000-0000-0000-0000-000000000002");
        public static readonly Guid Kitchen = new Guid("20000000-0000-0000-0000-000000000003");
        public static readonly Guid Bar = new Guid("20000000-0000-0000-0000-000000000004");
        public static readonly Guid Kiosk = new Guid("30000000-0000-0000-0000-000000000001");
        public static readonly Guid Alice = new Guid("40000000-0000-0000-0000-000000000001");
        public static readonly Guid Bob = new Guid("40000000-0000-0000-0000-000000000002");
        public static readonly Guid Carol = new Guid("40000000-0000-0000-0000-000000000003");
        public static readonly Guid Manager = new Guid("50000000-0000-0000-0000-000000000001");
        public static readonly Guid AliceShift = new Guid("60000000-0000-0000-0000-000000000001");
        public static readonly Guid BobShift = new Guid("60000000-0000-0000-0000-000000000002");
        public static readonly Guid PublicHolidays = new Guid("70000000-0000-0000-0000-000000000001");
        public static readonly DateTime ShiftDay = new DateTime(2024, 3, 5);
    }
}
