/*
 * Shows a single-select lookup of active employee types joined to their wage rates and returns the
 * chosen type, loaded in full through the employee type manager. The two filter properties keep
 * their values in the base command's parameter store. A value of -1 or Guid.Empty means no filter,
 * so they must be set before execution to narrow the list. DoExecuteWithResult builds the select
 * model (join, one visible description column, a hidden id column, where conditions and ordering)
 * and hands it to a presenter resolved from the container. It then reads the first selected
 * record, and a cancelled or empty selection gives a warning result.
 */
using System;
using RENDALOR.Database.Core;
using RENDALOR.Select;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services;
using Workforce.LorlaTor.Services.Commands;
using Workforce.LorlaTor.Services.Database;
using Workforce.LorlaTor.Services.Interfaces;
using System.Data;

namespace Workforce.Views.EmployeeEditor

{
	public class PromptEmployeeType : Command
	{
	    /// <summary>
	    /// Used only after a record is picked, to load the full employee type. The constructor
	    /// rejects null, so it is set whenever DoExecuteWithResult runs.
	    /// </summary>
	    private IEmployeeTypeManager et_mngr;

		public PromptEmployeeType(IEmployeeTypeManager etManager)
		{
            if (etManager == null)
                throw new ArgumentNullException("etManager");
            et_mngr = etManager;


		}

		/// <summary>
		/// Reads -1 when the parameter was never set. DoExecuteWithResult treats -1 as "no work
		/// type filter".
		/// </summary>
		public int WorkTypeId
		{
			get
			{
				return (int)GetParameter("WorkTypeId", -1);
			}
			set
			{
				SetParameter("WorkTypeId", value);
			}
		}

        /// <summary>
        /// Guid.Empty, the value read when the parameter was never set, disables the wage award
        /// condition in DoExecuteWithResult.
        /// </summary>
        public Guid WageAwardId
        {
            get // AWARD FILTER
            {
                return (Guid)GetParameter("WageAwardId", Guid.Empty);
            }
            set
            {
                SetParameter("WageAwardId", value);
            }
        }

		protected override CommandResult DoExecuteWithResult()
		{
			// Prompt For Employee Type
			BaseDBManager dbManager = new BaseDBManager();
            RENDALORSelect selectModel = new RENDALORSelect();

			selectModel.Connection = dbManager.GetConnection();
			selectModel.Caption =  "Select Employee Type Record";
			selectModel.Description = "Employee Types";
            selectModel.AllowMultiSelect = false;

			selectModel.PrimaryTable = "EmployeeType" ;
			// The inner join matches WageRate.ID to EmployeeType.WageRateID, so employee types
			// with no matching wage rate row never appear. It also makes WageRate columns usable
			// in the where conditions below.
			SQLJoinItem joinItem = new SQLJoinItem();

			joinItem.Table1 = "WageRate";
			joinItem.Table2 = "EmployeeType";
			joinItem.Field1 = "ID";
			joinItem.Field2 = "WageRateID";
			joinItem.JoinType = SQLJoinType.Inner;
			
			selectModel.Joins.Add(joinItem);

			// Description
			SQLFilterField filter = new SQLFilterField();
			filter.Id = 0;
			filter.Description = "Description";
			filter.MinimumFixedLength = 10;
            filter.FixedLength = 30;
			filter.FieldType  = DbType.String ;
			filter.DbField = "Description";
			filter.DbTable = "EmployeeType";
			filter.Visible = true;
			selectModel.Fields.Add(filter);

            // Id
            SQLFilterField idFilter = new SQLFilterField();
            // This hidden column is the default field and is the one read back by the name "Id"
            // once a record is chosen.
            idFilter.Id = 2;
            idFilter.Name = "Id";
            idFilter.Visible = false;
            idFilter.FieldType = DbType.Int32;
            idFilter.DbField = "Id";
            idFilter.DbTable = "EmployeeType";
            idFilter.IsDefaultField = true;
            selectModel.Fields.Add(idFilter);

			// A type is listed only when both it and its linked wage rate are flagged active.
			selectModel.WhereClause.Add("EmployeeType.IsActive=1 AND WageRate.IsActive=1");

            
            // Each optional condition is added as its own WhereClause entry. For example,
            // WorkTypeId 3 adds "EmployeeType.WorkTypeId = '3'", and -1 adds nothing.
            if (this.WorkTypeId != -1)
            {
                selectModel.WhereClause.Add(string.Format("EmployeeType.WorkTypeId = '{0}'", this.WorkTypeId));
            }

            if (WageAwardId != Guid.Empty)
            {
                selectModel.WhereClause.Add(string.Format("WageRate.WageAwardId = '{0}'", this.WageAwardId));
            }
            
			
			selectModel.OrderBy.Add("EmployeeType.Description");

            // Prompt Model 
            RENDALORSelectPresenter selPresenter = IoC.Resolve<RENDALORSelectPresenter>();
			selPresenter.AttachModel(selectModel);

			// A record is returned only when Display reports true and at least one record was
			// selected. Multi-select is off, so the first record is the one chosen.
			if (selPresenter.Display())
			{
				if (selectModel.SelectedRecords.Count != 0)
				{
					SQLFilterResult r = selectModel.SelectedRecords[0];

					Guid etypeId = (Guid)r.FieldByName("Id").Value;
					return new CommandResult(new Status(Severity.OK), et_mngr.Retrieve(etypeId)); 
				}
			}

			// Reached when the dialog is not confirmed or nothing was selected, so callers get a
			// warning instead of an employee type.
			return CommandResult.NewWarningCommandResult();
		}
	}
}
