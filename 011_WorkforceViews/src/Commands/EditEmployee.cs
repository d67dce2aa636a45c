/*
 * Command that calls Edit on an EmployeePresenter for one employee. The employee's id is kept as
 * the "employeeid" command parameter, and running the command always reports an OK result.
 */
using System;
using Workforce.Views.Presenters;
using Workforce.LorlaTor.Services.Commands;

namespace Workforce.Views.Commands
{
    public class EditEmployee : Command
    {
        public EditEmployee(
            EmployeePresenter presenter)
        {
            m_presenter = presenter;
        }

        public Guid EmployeeId
        {
            get
            {
                // Gives Guid.Empty when the parameter was never set, and that value is passed to
                // Edit unchanged.
                return (Guid)GetParameter("employeeid", Guid.Empty);

            }
            set
            {
                SetParameter("employeeid", value);
            }
        }

        #region Command Members

        protected override CommandResult DoExecuteWithResult()
        {
            m_presenter.Edit(
                    EmployeeId);

            return CommandResult.NewOkCommandResult();
        }

        #endregion
        private EmployeePresenter m_presenter;
    }
}
