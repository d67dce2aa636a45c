/*
 * The kind of device a kiosk runs on; FaceID time clocks have the Id 5.
 */
namespace Workforce.LorlaTor.Core
{
    public class DeviceType
    {
        public int Id { get; set; }
        public string Description { get; set; }
    }
}
