/*
 * Wraps a server time value as a single string property.
 */
namespace Workforce.REST.DTO
{
    public class ServerTimeResponseDTO
    {
        public string Time { get; set; }
    }
}
