/*
 * Single configuration setting, held as a key and value string pair.
 */
namespace Workforce.REST.DTO
{
    public class ConfigKeyDTO
    {
        public string Key { get; set; }
        public string Value { get; set; }
    }
}
