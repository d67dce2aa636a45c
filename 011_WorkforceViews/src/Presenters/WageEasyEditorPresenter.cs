/*
 * Edits the WageEasy import settings: database path, password and data provider. Display reads
 * them from configuration and applies them through the Set methods. Each Set method acts only on a
 * changed value, then writes the setting, saves the configuration and updates the view. Because
 * the fields start null, the first Display saves back every non-empty value it reads.
 */
using log4net;
using System;
using Workforce.LorlaTor.Core;
using Workforce.Views.Interfaces;

namespace Workforce.Views.Presenters
{
	/// <summary>
	/// Summary description for WageEasyEditorPresenter.
	/// </summary>
	public class WageEasyEditorPresenter : IDisposable
	{
		private static readonly ILog log = LogManager.GetLogger( typeof(WageEasyEditorPresenter) );

		private RENDALOR.Configuration.IConfiguration _configuration;
		private IWageEasyEditorView _view;
		private string _databasePath;
		private string _databasePassword;
		private string _dataProvider;

		/// <summary>
		/// These properties change only the field; unlike the Set methods, they neither save
		/// configuration nor update the view.
		/// </summary>
		public string DatabasePath
		{
			get{ return _databasePath; }
			set{ _databasePath = value; }
		}


		public string DatabasePassword
		{
			get{ return _databasePassword; }
			set{ _databasePassword = value; }
		}


		public string DataProvider
		{
			get { return _dataProvider; }
			set{ _dataProvider = value; }
		}


		public WageEasyEditorPresenter( IWageEasyEditorView view, RENDALOR.Configuration.IConfiguration configuration )
		{
			_view = view ?? throw new ArgumentNullException( "view" );
			_configuration = configuration ?? throw new ArgumentNullException( "configuration" );
		}


		public void Display()
		{
			_view.AttachPresenter(this);
			try
			{
				LoadConfig();
				_view.Display();
			}
			finally
			{
				_view.RemovePresenter();
			}
		}


		private void LoadConfig()
		{
			// An empty stored path is skipped, which leaves _databasePath unchanged.
			string databasePath = _configuration.GetString( SiteSettingConfigSwitches.GenericImportFilename, string.Empty );
			if (databasePath != string.Empty)
			{
				SetDatabasePath( databasePath );
			}

			// WageEasy databases use a default password
			string databasePassword = _configuration.GetString( SiteSettingConfigSwitches.GenericImportPassword, "<wageeasy-default-password>" );
			// The password and provider reads pass fallback values; a value is applied unless
			// GetString returns an empty string.
			if ( databasePassword != string.Empty )
			{
				SetDatabasePassword( databasePassword );
			}

			string dataProvider = _configuration.GetString( SiteSettingConfigSwitches.GenericImportDataProvider, "Microsoft.ACE.OLEDB.12.0" );
			if ( dataProvider != string.Empty )
			{
				SetDataProvider( dataProvider );
			}
		}

		/// <summary>
		/// Requires the configuration to be a WorkforceDatabaseConfiguration; otherwise the as-cast
		/// yields null and the Save call throws NullReferenceException.
		/// </summary>
		public void SetDatabasePath( string databasePath )
		{
			// Uses string equality, so setting the same value again causes no save and no view
			// update.
			if ( _databasePath != databasePath)
			{
				_databasePath = databasePath;
				_configuration.SetProperty( SiteSettingConfigSwitches.GenericImportFilename, databasePath );
				( _configuration as WorkforceDatabaseConfiguration).Save();
				_view.DatabasePath = databasePath;
			}
		}


		public void SetDatabasePassword( string databasePassword )
		{
			if ( _databasePassword != databasePassword )
			{
				_databasePassword = databasePassword;
				_configuration.SetProperty( SiteSettingConfigSwitches.GenericImportPassword, databasePassword );
				( _configuration as WorkforceDatabaseConfiguration ).Save();
				_view.DatabasePassword = databasePassword;
			}
		}


		public void SetDataProvider( string dataProvider )
		{
			if ( _dataProvider != dataProvider )
			{
				_dataProvider = dataProvider;
				_configuration.SetProperty( SiteSettingConfigSwitches.GenericImportDataProvider, dataProvider );
				( _configuration as WorkforceDatabaseConfiguration ).Save();
				_view.DataProvider = dataProvider;
			}
		}


		public void Dispose()
		{
			_view.Dispose();
		}
	}
}
