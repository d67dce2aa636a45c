/*
 * Imports WageEasy pay rates as wage classifications under a fixed WageEasy base wage rate.
 * Display reads the last import time to decide whether this is a first import and sets edit and
 * reset-link access from the current user. It then fetches the pay rates into _payRates and lists
 * them by description. ImportPayRates relies on that list: it makes sure the base rate exists,
 * creating it on a first import, and creates or updates one classification per pay rate matched by
 * pay rate key. Finally it records the import time.
 */
using RENDALOR.Configuration;
using RENDALOR.Security;

using log4net;
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services.Interfaces;
using Workforce.LorlaTor.Services.PayrollInterfaces.WageEasyPayroll;
using Workforce.Views.Interfaces;

namespace Workforce.Views.Presenters
{
	public class WageEasyPayRateImportPresenter : IDisposable
	{
		private static readonly ILog _log = LogManager.GetLogger( typeof( WageEasyPayRateImportPresenter ) );

		private IWageEasyPayRateImportView _view;
		private IConfiguration _configuration;
		private IWageRateManager _wageRateManager = null;
		private IWageEasyManager _wageEasyManager = null;
		private bool _displayAll = false;
		private bool _isFirstImport = false;

		private SecurityManager _securityManager = null;

		int _updating = 0;
		System.Collections.Generic.Dictionary<Guid, int> _wageCategoryCounts = new System.Collections.Generic.Dictionary<Guid, int>();
		Collection<WageEasyPayRate> _payRates = null;

		public WageEasyPayRateImportPresenter( IWageEasyPayRateImportView view, IWageRateManager wageRateManager, IWageEasyManager wageEasyManager, SecurityManager securityManager, RENDALOR.Configuration.IConfiguration configuration )
		{
			_view = view ?? throw new ArgumentNullException( "view" );
			_wageRateManager = wageRateManager ?? throw new ArgumentNullException( "wageRateManager" );
			_wageEasyManager = wageEasyManager ?? throw new ArgumentNullException( "wageEasyManager" );
			_securityManager = securityManager ?? throw new ArgumentNullException( "securityManager" );
			_configuration = configuration ?? throw new ArgumentNullException( "configuration" );
		}


		public void Display()
		{
			_view.AttachPresenter( this );
			try
			{
				_updating++;
				try
				{
					LoadConfig();

					// Editing needs the pay rates import permission, and the reset links show only
					// to the support user.
					_view.IsEditEnabled = _securityManager.HasAccessTo( (int)ActionID.indEditWageEasyPayRatesImport );
					_view.IsResetLinksVisible = ( _securityManager.UserToken.Id == SecurityUser.SupportUser.Id );

					_payRates = _wageEasyManager.RetrieveWageWasyPayRateList();
					AddWageEasyPayRates();
				}
				finally
				{
					_updating--;
				}
				_view.Display();
			}
			finally
			{
				_view.RemovePresenter();
			}
		}
		

		public bool DisplayAll
		{
			get { return _displayAll; }
			set { _displayAll = value; }
		}


		/// <summary>
		/// Adds the retrieved pay rates, ordered by description, to the view.
		/// </summary>
		private void AddWageEasyPayRates()
		{
			_view.ClearWageEasyPayRates();

			var payRates = from o in _payRates
						   orderby o.Description
						   select o;
			foreach ( WageEasyPayRate payRate in payRates )
			{
				 _view.AddWageEasyPayRate( payRate, false );
			}
		}


		private void LoadConfig()
		{
			string payratesImportTimeString = _configuration.GetString( SiteSettingConfigSwitches.PayratesImportTime, string.Empty );
			// No recorded import time marks a first import.
			if ( payratesImportTimeString == string.Empty )
			{
				_isFirstImport = true;
			}
			else
			{
				_isFirstImport = false;
			}
		}


		private void UpdateImportTime()
		{
			// Writes an invariant-culture timestamp. Once it is saved, LoadConfig sees a non-empty
			// value and stops treating imports as first.
			_configuration.SetProperty( SiteSettingConfigSwitches.PayratesImportTime, DateTime.Now.ToString( "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture ) );
			( _configuration as WorkforceDatabaseConfiguration ).Save();
		}


		/// <summary>
		/// Updates (or inserts new) WageClassifications based on the retrieved PayRates; e.g.
		///		Description = PayRates.Description
		///		Rate		= PayRates.Amount
		/// </summary>
		public bool ImportPayRates()
		{
			// _payRates must already be filled by Display; a null list would throw in the loop
			// below.
			bool exists = false;
			
			if ( _isFirstImport == true )
			{
				// On a first import, the result of creating the base rate decides whether the
				// import runs. The flag is cleared even when creation fails, so a later call
				// checks existence instead.
				exists = CreateWageEasyBaseRate();
				_isFirstImport = false; // No need to check for it anymore.
			}
			else
			{
				exists = _wageRateManager.WageRateExists( WageEasyConstants.WageEasyBaseWageRateId );
			}

			if (exists == true)
			{
				// loop through all the pay rates and update/insert new ones into wage rate classifications.
				foreach ( WageEasyPayRate payRate in _payRates )
				{
					// Finds the classification by pay rate key. When none exists, a new one is
					// built under the base rate with the next category, the pay rate's amount and
					// description, and the key as payroll code.
					Guid payRateClassificationId = _wageRateManager.RetrieveWageRateDetailId( payRate.PayRateKey );
					WageClassification rateClassification = _wageRateManager.RetrieveWageClassification( payRateClassificationId );
					if ( rateClassification == null )
					{
						rateClassification = new WageClassification( WageEasyConstants.WageEasyBaseWageRateId,
						                                             _wageRateManager.GetNextCategoryForClassification( WageEasyConstants.WageEasyBaseWageRateId ),
						                                             payRate.Amount,
						                                             payRate.Description );
                        rateClassification.PayrollCode = payRate.PayRateKey;
					}
					else
					{
						// Existing classifications take only the new description and rate; their
						// other fields are kept.
						rateClassification.Description = payRate.Description;
						rateClassification.Rate = payRate.Amount;
					}

					// A new classification has an empty Id and is created, while a retrieved one
					// is updated by its Id.
					if ( rateClassification.Id == Guid.Empty )
					{
						_wageRateManager.CreateClassification( rateClassification );
					}
					else
					{
						_wageRateManager.UpdateClassification( rateClassification.Id, rateClassification );
					}
				}
				// The import time is written only after every pay rate has been processed without
				// throwing.
				UpdateImportTime();
				return true;
			}
			else
			{
				// No classifications are touched when the base rate is missing.
				_log.Warn( "WageEasy base wage rate can't be created or doesn't exists." );
				return false;
			}
		}


		private bool CreateWageEasyBaseRate()
		{
			bool wasCreated = false;
			// Uses the fixed id from WageEasyConstants, so WageRateExists in later imports finds
			// this rate.
			WageRate wageRate = new WageRate( WageEasyConstants.WageEasyBaseWageRateId, "Wage Easy Base Rates" );
			wageRate.DerivationMethodCode = WageRateDerivationMethod.NonCasual;
			wageRate.WorkType.Id = 3;

			try
			{
				// Any exception is logged and reported as false, which makes ImportPayRates skip
				// the import.
				_wageRateManager.Create( wageRate ); // Not activing the jobs for it.
				wasCreated = true;
			}
			catch ( Exception ex )
			{
				_log.Error( "Error in CreateWageEasyBaseRate:", ex );
			}

			return wasCreated;
		}

		public void Dispose()
		{
			_view.Dispose();
		}
	}
}
