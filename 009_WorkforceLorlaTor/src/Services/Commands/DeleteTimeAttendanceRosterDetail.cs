/*
 * Wraps deletion of one time-attendance roster detail as a command: the caller sets Id, then
 * executing hands that Id to the injected manager's Delete.
 */
using Workforce.LorlaTor.Services.Interfaces;
using System;

namespace Workforce.LorlaTor.Services.Commands
{
    public class DeleteTimeAttendanceRosterDetail : Command
    {
        #region Fields (1)

        private ITimeAttendanceRosterManager m_mngr;

        #endregion Fields

        #region Constructors (1)

        public DeleteTimeAttendanceRosterDetail(ITimeAttendanceRosterManager manager)
        {
            m_mngr = manager;
        }

        #endregion Constructors

        #region Properties (1)

        public Guid Id
        {
            // Stored in the base command's parameters under "id"; the cast requires a Guid.
            get { return (Guid)GetParameter("id", Guid.Empty); }
            set { SetParameter("id", value); }
        }

        #endregion Properties

        #region Methods (1)

        // Protected Methods (1) 

        protected override CommandResult DoExecuteWithResult()
        {
            m_mngr.Delete(Id);
            // Reached only if Delete returns without throwing.
            return CommandResult.NewOkCommandResult();
        }

        #endregion Methods
    }
}
