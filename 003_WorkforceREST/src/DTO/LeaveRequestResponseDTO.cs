/*
 * Reply to a posted leave request: error flag, message and code.
 */
namespace Workforce.REST.DTO
{
    public class LeaveRequestResponseDTO
    {
        public bool IsError { get; set; }
        public string Message { get; set; }
        public int ErrorCode { get; set; }
    }
}
