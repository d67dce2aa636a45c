using System.Collections.Generic;

namespace Workforce.LorlaTor.Services.Commands
{
    /// <summary>
    /// Base class of a command: a subclass keeps its arguments as named parameters and does its
    /// work in DoExecuteWithResult. Execute runs the command, keeps its result in Result and
    /// returns the result's status.
    /// </summary>
    public abstract class Command
    {
        private Dictionary<string, object> m_parameters = new Dictionary<string, object>();
        private CommandResult m_result;

        /// <summary>
        /// The result of the last execution, or null before the command has run.
        /// </summary>
        public CommandResult Result
        {
            get { return m_result; }
        }

        public IStatus Execute()
        {
            m_result = DoExecuteWithResult();
            return m_result.Status;
        }

        protected abstract CommandResult DoExecuteWithResult();

        /// <summary>
        /// Returns the value set for the parameter, or defaultValue when it has not been set.
        /// </summary>
        protected object GetParameter(string name, object defaultValue)
        {
            object value;
            if (m_parameters.TryGetValue(name, out value))
                return value;
            return defaultValue;
        }

        protected void SetParameter(string name, object value)
        {
            m_parameters[name] = value;
        }
    }
}
