/*
 * Card range entry carried only as a description string.
 */
namespace Workforce.REST.DTO
{
    public class EmployeeAvailableCardRangeDTO
    {
        public string Description { get; set; }
    }
}
