/*
 * Bundles a command's outcome as a status plus an optional return value, both fixed at
 * construction and exposed read-only. The static factories build results for the Cancel, Error, Ok
 * and Warning severities, each with an empty message and no return value, for commands that have
 * nothing to return.
 */
namespace Workforce.LorlaTor.Services.Commands
{
    public class CommandResult
    {
        private object return_value;
        private IStatus status;

        /// <summary>
        /// Leaves the return value null; use the other constructor when the command produces data.
        /// </summary>
        public CommandResult(IStatus status)
        {
            this.status = status;
        }

        public CommandResult(IStatus status, object returnValue)
        {
            this.status = status;
            return_value = returnValue;
        }

        public object ReturnValue { get { return return_value; } }
        public IStatus Status { get { return status; } }

        public static CommandResult NewCancelledCommandResult()
        {
            return new CommandResult(new Status(Severity.Cancel, string.Empty));
        }

        public static CommandResult NewErrorCommandResult()
        {
            return new CommandResult(new Status(Severity.Error, string.Empty));
        }

        public static CommandResult NewOkCommandResult()
        {
            return new CommandResult(new Status(Severity.Ok, string.Empty));
        }

        public static CommandResult NewWarningCommandResult()
        {
            return new CommandResult(new Status(Severity.Warning, string.Empty));
        }
    }
}
