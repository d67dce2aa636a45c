using System;

using Workforce.LorlaTor.Services.Interfaces;

namespace Workforce.LorlaTor.Services.Commands {
    /// <summary>
    /// Command to retrieve the current server time
    /// </summary>
    public class RetrieveServerTimeCommand: Command {
        #region Members

        //... explicitely set by the constructor...
        private IServerTimeRequest m_mngr;
        #endregion Members

        /// <summary>
        /// Initializes the sever time retreiving command
        /// </summary>
        /// <param name="manager">The time request message handler</param>
        public RetrieveServerTimeCommand(IServerTimeRequest manager) {
            if (manager == null)
                throw new ArgumentNullException("manager", "cannot be null");

            m_mngr = manager;
        }

        /// <summary>
        /// Executes the command and return result
        /// </summary>
        /// <returns>A result of command execution</returns>
        protected override CommandResult DoExecuteWithResult() {
            return new CommandResult(new Status(Severity.Ok), m_mngr.CurrentTime);
        }
    }
    /// <summary>
    /// Concrete implementation of status
    /// </summary>
    public class Status: IStatus {
        #region Members
        private Exception exception;
        private string message = string.Empty;
        /// <summary>
        /// This is because of default anonymous constructor is Severity.Ok
        /// </summary>
        private Severity severity_code = Severity.Ok;
        #endregion Members

        /// <summary>
        /// Initializes the status with cause
        /// </summary>
        /// <param name="severityCode">status severity</param>
        /// <param name="message">Message describing the cause</param>
        /// <param name="exception">The exception that caused the status</param>
        public Status(Severity severityCode, string message, Exception exception) {
            this.severity_code = severityCode;
            this.message = message;
            this.exception = exception;
        }

        public Status(Severity severityCode, string message)
            : this(severityCode, message, null) {
        }

        /// <summary>
        /// Initilizes teh status to a specified severity
        /// </summary>
        /// <param name="severityCode">status severity</param>
        public Status(Severity severityCode) {
            this.severity_code = severityCode;
        }

        public Exception Exception {
            get { return exception; }
            set { this.exception = value; }
        }

        public string Message {
            get { return this.message; }
            set { this.message = value; }
        }

        public Severity Severity {
            get { return this.severity_code; }
            set { this.severity_code = value; }
        }

        public bool IsOk() {
            return this.severity_code == Severity.Ok;
        }

        public bool Matches(Severity severityMask) {
            return this.severity_code == severityMask;
        }
    }
}
