using System;

namespace Workforce.LorlaTor.Services.Commands
{
    /// <summary>
    /// Describes the ability to expose the outcome of a part or entire command execution
    /// </summary>
    public interface IStatus
    {
        /// <summary>
        /// Exposes any Exception that led to the Status of this command
        /// </summary>
        Exception Exception { get; }

        /// <summary>
        /// Exposes the Message documenting the Status of this command
        /// </summary>
        String Message { get; }

        /// <summary>
        /// Specifies the Severity of the Status of this command
        /// </summary>
        Severity Severity { get; }

        /// <summary>
        /// Tests whether this object passes the Ok threshold of the Severity enumeration.
        /// </summary>
        bool IsOk();

        /// <summary>
        /// Tests whether this object matches a given Severity mask.
        /// </summary>
        bool Matches(Severity severityMask);
    }

    /// <summary>
    /// Enumerates the severity of a given status (usually a command application).
    /// </summary>
    public enum Severity
    {
        Ok = 0,
        Cancel = 1,
        Info = 2,
        Warning = 3,
        Error = 4,

        OK = Ok
    }
}
