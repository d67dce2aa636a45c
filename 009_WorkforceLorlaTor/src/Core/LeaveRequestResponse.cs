/*
 * Carries the outcome of a leave request back to the caller: an error flag, a numeric error code
 * and a message.
 */
namespace Workforce.LorlaTor.Core
{
    public class LeaveRequestResponse
    {
        private bool isError;
        private string message;
        private int errorCode;

        public bool IsError { get { return isError; } set { isError = value; } }
        public string Message { get { return message; } set { message = value; } }
        public int ErrorCode { get { return errorCode; } set { errorCode = value; } }

    }
}
