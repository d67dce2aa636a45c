/*
 * Device type, identified by an integer id with a description.
 */
namespace Workforce.REST.DTO
{  
    public class DeviceTypeDTO
    {
        public int Id { get; set; }
        public string Description { get; set; }  
    }
}
