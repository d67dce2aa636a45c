/*
 * Employee record from the service. Besides names and ids, it nests grace period, default
 * classification and default area objects, each with its own DTO type.
 */
using System;

namespace Workforce.REST.DTO
{  
    public class EmployeeDTO
    {
        public Guid Id { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public Guid SecUserId { get; set; }
        public Guid GroupId { get; set; }
        public Guid CalendarId { get; set; }
        public GracePeriodDTO GracePeriod { get; set; }
        public EmployeeDefaultClassificationDTO DefaultClassification { get; set; }
        public bool OverrideFingerprint { get; set; }
        public AreaDTO DefaultArea { get; set; }
        public bool LimitByArea { get; set; }
    }
}
