/*
 * Command that calls Edit on an AreaPresenter for one area. It reads the id from the "areaid"
 * command parameter, and running the command always reports an OK result.
 */
using System;
using Workforce.Views.Presenters;
using Workforce.LorlaTor.Services.Commands;

namespace Workforce.Views.Commands
{
    public class EditArea : Command
    {
        public EditArea(
            AreaPresenter presenter)
        {
            m_presenter = presenter;
        }

        public Guid AreaId
        {
            get
            {
                // An unset parameter yields Guid.Empty, which is passed to Edit as it is.
                return (Guid)GetParameter("areaid", Guid.Empty);

            }
            set
            {
                SetParameter("areaid", value);
            }
        }

        #region Command Members

        protected override CommandResult DoExecuteWithResult()
        {
            m_presenter.Edit(
                    AreaId);

            return CommandResult.NewOkCommandResult();
        }

        #endregion
        private AreaPresenter m_presenter;
    }
}
