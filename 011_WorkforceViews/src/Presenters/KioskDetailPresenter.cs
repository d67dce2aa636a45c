/*
 * Edits one kiosk in a modal detail view. Edit loads the kiosk and its separate configuration
 * store, pushes every value into the view through SetView, shows the dialog, and on acceptance
 * creates or updates the kiosk and then writes the configuration. While the dialog is open, the
 * view calls the public setters. Each setter mirrors its value into the view and stores it either
 * on the Kiosk object, saved by Create or Update, or in the configuration object, saved by
 * ConfigureKiosk. The Set methods change nothing until Edit has assigned a kiosk, and both the
 * kiosk and its configuration stay assigned after Edit returns.
 */
using System;
using System.Collections.ObjectModel;
using Workforce.Views.Interfaces;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services;
using Workforce.LorlaTor.Services.Interfaces;
using RENDALOR.Configuration;
using Workforce.Alvoto.FaceID;

namespace Workforce.Views.Presenters
{
    public class KioskDetailPresenter : IDisposable
    {
        /// <summary>
        /// Loads, creates, updates and configures kiosks, and is also asked for the kiosk
        /// configuration in Edit and SetView.
        /// </summary>
        private IKioskManager m_mngr;
        /// <summary>
        /// Used only by AddKioskAreas to fetch the candidate areas for the current site.
        /// </summary>
        private IAreaManager a_mngr;
        private IKioskDetailView m_view;
        /// <summary>
        /// The kiosk being edited, assigned by Edit and null before the first Edit; the setters'
        /// null checks test this field.
        /// </summary>
        private Kiosk m_kiosk;
        /// <summary>
        /// Read once from site settings in the constructor and passed to ConfigureKiosk when an
        /// accepted edit is saved.
        /// </summary>
        private Guid m_groupId;
        /// <summary>
        /// Configuration store for the kiosk, retrieved in Edit alongside m_kiosk; the prompt,
        /// external reference, connection type, IP address and ongoing availability setters write
        /// here instead of to the Kiosk object.
        /// </summary>
        private IConfiguration m_kioskConfiguration;

        public KioskDetailPresenter
        (
            IKioskManager manager,
            IAreaManager areaManager,
            IKioskDetailView view,
            IConfiguration config
        )
        {
            // All four dependencies are required, and a null one fails construction before any
            // field is assigned.
            if( manager == null ) throw new ArgumentNullException( "manager", "manager is null" );
            if( view == null ) throw new ArgumentNullException( "view", "view is null" );
            if( areaManager == null ) throw new ArgumentNullException( "areaManager", "area manager is null" );
            if( config == null ) throw new ArgumentNullException( "config", "config is null" );

            m_mngr = manager;
            m_view = view;
            a_mngr = areaManager;
            // A Guid value taken at construction, so a later change to the group setting does not
            // reach this presenter.
            this.m_groupId = config.GetValue<Guid>( SiteSettingConfigSwitches.GroupId );
        }

        public void Dispose()
        {
            // Disposing the presenter disposes the view it was given, so that view cannot be shown
            // again through another presenter.
            m_view.Dispose();
        }

        public Kiosk Kiosk
        {
            get
            {
                return m_kiosk;
            }
        }


        public IKioskDetailView View
        {
            get
            {
                return m_view;
            }
        }

        public void CloseDisplay()
        {
            m_view.CloseDisplay();
        }

        public void SetIsPromptForBreakTypesEnabled( bool isEnabled )
        {
            // Like the other configuration-backed setters, this updates the view and the
            // configuration object only; that object is handed to ConfigureKiosk when Edit
            // completes after acceptance.
            if( m_kiosk != null )
            {
                m_view.IsPromptForBreakTypesEnabled = isEnabled;
                m_kioskConfiguration.SetProperty( KioskConfigurationSwitches.PromptForBreakType, isEnabled );
            }
        }

        public void SetExternalReferenceCode( string code )
        {
            if( m_kiosk != null )
            {
                m_view.ExternalReferenceCode = code;
                m_kioskConfiguration.SetProperty( KioskConfigurationSwitches.ExternalReferenceCode, code );
            }
        }

        public void SetConnectionType( int connectionType )
        {
            if( m_kiosk != null )
            {
                m_view.ConnectionType = connectionType;
                m_kioskConfiguration.SetProperty( KioskConfigurationSwitches.ConnectionType, connectionType );
            }
        }

        public void SetIsEarlyStartPromptEnabled( bool isEnabled )
        {
            if( m_kiosk != null )
            {
                m_view.IsEarlyStartPromptEnabled = isEnabled;
                m_kioskConfiguration.SetProperty( KioskConfigurationSwitches.IsEarlyStartPromptEnabled, isEnabled );
            }
        }

        public void SetIsLateFinishPromptEnabled( bool isEnabled )
        {
            if( m_kiosk != null )
            {
                m_view.IsLateFinishPromptEnabled = isEnabled;
                m_kioskConfiguration.SetProperty( KioskConfigurationSwitches.IsLateFinishPromptEnabled, isEnabled );
            }
        }

        public void SetIsBreakTakenPromptEnabled( bool isEnabled )
        {
            if( m_kiosk != null )
            {
                m_view.IsBreakTakenPromptEnabled = isEnabled;
                m_kioskConfiguration.SetProperty( KioskConfigurationSwitches.IsBreakTakenPromptEnabled, isEnabled );
            }
        }

        public void SetGracePeriodEnabled( bool isEnabled )
        {
            if( m_kiosk != null )
            {
                m_view.IsGracePeriodEnabled = isEnabled;
                // Enabling ties the grace period to this kiosk by reference code and kiosk Id, and
                // disabling resets both to None and Guid.Empty. For a kiosk not yet created,
                // m_kiosk.Id is still Guid.Empty, so that is the ReferenceId stored here.
                if( isEnabled )
                {
                    m_kiosk.GracePeriod.ReferenceCode = GracePeriodReferenceCode.Kiosk;
                    m_kiosk.GracePeriod.ReferenceId = m_kiosk.Id;
                }
                else
                {
                    m_kiosk.GracePeriod.ReferenceCode = GracePeriodReferenceCode.None;
                    m_kiosk.GracePeriod.ReferenceId = Guid.Empty;
                }
            }
        }

        public void SetGracePeriodClockOn( int value )
        {
            // The range is inclusive and is checked before the kiosk test, so 0 and 10 are
            // accepted while 11 or -1 throws even when no kiosk is loaded; ClockOff and TotalBreak
            // use the same rule.
            if( value < 0 || value > 10 ) throw new ArgumentOutOfRangeException( "Grace period should be between 0 and 10 minutes" );
            if( m_kiosk != null )
            {
                m_kiosk.GracePeriod.ClockOn = value;
                m_view.GracePeriodClockOnMinutes = value;
            }
        }

        public void SetGracePeriodClockOff( int value )
        {
            if( value < 0 || value > 10 ) throw new ArgumentOutOfRangeException( "Grace period should be between 0 and 10 minutes" );
            if( m_kiosk != null )
            {
                m_kiosk.GracePeriod.ClockOff = value;
                m_view.GracePeriodClockOffMinutes = value;
            }
        }

        public void SetGracePeriodTotalBreak( int value )
        {
            if( value < 0 || value > 10 ) throw new ArgumentOutOfRangeException( "Grace period should be between 0 and 10 minutes" );
            if( m_kiosk != null )
            {
                m_kiosk.GracePeriod.TotalLength = value;
                m_view.GracePeriodTotalBreakMinutes = value;
            }
        }

        public void SetGracePeriodStartIncrement( int value )
        {
            // The increment setters allow 0 to 60 inclusive: 60 is stored and 61 throws, again
            // before the kiosk check.
            if( value < 0 || value > 60 ) throw new ArgumentOutOfRangeException( "Grace period should round to between 0 and 60 minutes" );
            if( m_kiosk != null )
            {
                m_kiosk.GracePeriod.StartIncrement = value;
                m_view.GracePeriodStartIncrement = value;
            }
        }

        public void SetGracePeriodEndIncrement( int value )
        {
            if( value < 0 || value > 60 ) throw new ArgumentOutOfRangeException( "Grace period should round to between 0 and 60 minutes" );
            if( m_kiosk != null )
            {
                m_kiosk.GracePeriod.EndIncrement = value;
                m_view.GracePeriodEndIncrement = value;
            }
        }

        public void SetGracePeriodBreakLengthIncrement( int value )
        {
            if( value < 0 || value > 60 ) throw new ArgumentOutOfRangeException( "Grace period should round to between 0 and 60 minutes" );
            if( m_kiosk != null )
            {
                m_kiosk.GracePeriod.BreakLengthIncrement = value;
                m_view.GracePeriodBreakLengthIncrement = value;
            }
        }

        public void SetDescription(string description)
        {
            if( m_kiosk != null )
            {
                // Null becomes an empty string, so neither the kiosk nor the view ends up holding
                // null.
                if( description == null ) description = string.Empty;
                m_kiosk.Description = description;
                m_view.Description = description;
            }
        }

        public void SetName(string name)
        {
            if( m_kiosk != null )
            {
                if( name == null ) name = string.Empty;
                m_kiosk.Name = name;
                // The kiosk name is shown through the view's AreaName property, which SetView also
                // fills from Name.
                m_view.AreaName = name;
            }
        }

        /// <summary>
        /// Sets the IP address of a kiosk device.
        /// </summary>
        /// <param name="ipAddress">New IP address.</param>
        public void SetIPAddress( string ipAddress )
        {
            if( m_kiosk != null )
            {
                // Stays true unless the device-specific step below fails, in which case the
                // configuration IP is left as it was.
                bool bCanSetIPAddress = true;

                // Only device type 5 passes the address through DeviceImporter, and because
                // m_kiosk is passed by ref, the importer may replace the kiosk reference held
                // here.
                if( m_kiosk.DeviceType.Id == 5 )
                {
                    try
                    {
                        DeviceImporter importer = IoC.Resolve<DeviceImporter>();
                        importer.SetIPAddress(ref m_kiosk, ipAddress );
                    }
                    catch( Exception ex )
                    {
                        // The exception is shown to the user and not rethrown, so the caller sees
                        // no error and the configuration keeps its old address.
                        m_view.DisplayError( ex.Message, "Device Error" );
                        bCanSetIPAddress = false;
                    }
                }

                if(bCanSetIPAddress)
                {
                    // A null or empty address removes the setting instead of storing an empty
                    // value, so SetView then falls back to its empty-string default.
                    if( string.IsNullOrEmpty( ipAddress ) )
                        m_kioskConfiguration.ClearProperty( KioskConfigurationSwitches.IPAddress );
                    else
                        m_kioskConfiguration.SetProperty( KioskConfigurationSwitches.IPAddress, ipAddress );
                }
            }
        }

        public void SetProxyPort(int port)
        {
            if( m_kiosk != null )
            {
                // Proxy reader values are stored on the Kiosk object as given, with no range
                // checks, and are saved with it by Create or Update.
                m_kiosk.ProxyReader.Port = port;
                m_view.ProxyPort = port;
            }
        }

        public void SetProxyBaudRate(int baudRate)
        {
            if( m_kiosk != null )
            {
                m_kiosk.ProxyReader.BaudRate = baudRate;
                m_view.ProxyBaudRate = baudRate;
            }
        }

        public void SetProxyParity(int parity)
        {
            if( m_kiosk != null )
            {
                m_kiosk.ProxyReader.Parity = parity;
                m_view.ProxyParity = parity;
            }
        }

        public void SetProxyDataBit(int dataBit)
        {
            if( m_kiosk != null )
            {
                m_kiosk.ProxyReader.DataBit = dataBit;
                m_view.ProxyDataBit = dataBit;
            }
        }

        public void SetProxyStopBit(int stopBit)
        {
            if( m_kiosk != null )
            {
                m_kiosk.ProxyReader.StopBit = stopBit;
                m_view.ProxyStopBit = stopBit;
            }
        }

        public void SetProxyTimeout(int timeout)
        {
            if( m_kiosk != null )
            {
                m_kiosk.ProxyReader.Timeout = timeout;
                m_view.ProxyTimeout = timeout;
            }
        }

        public void SetProxyBufferThreshold(int threshold)
        {
            if( m_kiosk != null )
            {
                m_kiosk.ProxyReader.RXBufferThreshold = threshold;
                m_view.ProxyBufferThreshold = threshold;
            }
        }

        public void AddKioskArea( Area area )
        {
            // An area whose Id is already in the list is ignored, so each Id appears at most once.
            // This method reads m_kiosk without a null check, so Edit must have assigned a kiosk
            // first.
            if( CollectionUtilities.Find<Area>( m_kiosk.KioskAreas,
                    delegate( Area a ) { return a.Id == area.Id; } ) == null )
            {
                m_kiosk.KioskAreas.Add( area );
            }
        }

        public void DeleteKioskArea( Area area )
        {
            Area findedArea;

            // Matching is by Id, so the instance removed is the one already in the list, which may
            // be a different object from the argument.
            findedArea = CollectionUtilities.Find<Area>
                (
                    m_kiosk.KioskAreas,
                    delegate( Area a ) 
                        { 
                            return a.Id == area.Id; 
                        }
                );

            if( findedArea != null )
            {
                m_kiosk.KioskAreas.Remove( findedArea );
            }
        }

        // updates view according to current model
        private void SetView()
        {
            // Fills every view field from the model, so it has to run after m_kiosk is assigned
            // and before Display; Edit calls it in that order.
            if( m_kiosk != null )
            {
                m_view.AreaName = m_kiosk.Name;
                m_view.Description = m_kiosk.Description;
                m_view.DeviceType = m_kiosk.DeviceType.Id;
                m_view.ScreenSaverTimeOut = m_kiosk.Timeout;
                m_view.DisplaySummaryScreen = m_kiosk.DisplaySummaryScreen;
                m_view.AdminPIN = m_kiosk.AdminPin;
                m_view.AdjustActivities = m_kiosk.AdjustActivities;

                m_view.FAR = m_kiosk.FingerprintReader.Far;
                m_view.Minutia = m_kiosk.FingerprintReader.MinutiaCount;
                m_view.Threshold = m_kiosk.FingerprintReader.Threshold;
                m_view.ImageDpi = m_kiosk.FingerprintReader.ImageDpi;
                
                m_view.ProxyPort = m_kiosk.ProxyReader.Port;
                m_view.ProxyBaudRate = m_kiosk.ProxyReader.BaudRate;
                m_view.ProxyDataBit = m_kiosk.ProxyReader.DataBit;
                m_view.ProxyStopBit = m_kiosk.ProxyReader.StopBit;
                m_view.ProxyParity = m_kiosk.ProxyReader.Parity;
                m_view.ProxyTimeout = m_kiosk.ProxyReader.Timeout;
                m_view.ProxyBufferThreshold = m_kiosk.ProxyReader.RXBufferThreshold;

                // The enabled flag is not stored on its own. It is on only when the reference code
                // is Kiosk, which is what SetGracePeriodEnabled writes.
                m_view.IsGracePeriodEnabled = m_kiosk.GracePeriod.ReferenceCode == GracePeriodReferenceCode.Kiosk;
                m_view.GracePeriodClockOnMinutes = m_kiosk.GracePeriod.ClockOn;
                m_view.GracePeriodClockOffMinutes = m_kiosk.GracePeriod.ClockOff;
                m_view.GracePeriodTotalBreakMinutes = m_kiosk.GracePeriod.TotalLength;
                m_view.GracePeriodStartIncrement = m_kiosk.GracePeriod.StartIncrement;
                m_view.GracePeriodEndIncrement = m_kiosk.GracePeriod.EndIncrement;
                m_view.GracePeriodBreakLengthIncrement = m_kiosk.GracePeriod.BreakLengthIncrement;

                m_view.PaperSize = m_kiosk.PaperSize;
                m_view.GenericText = m_kiosk.IsGenericTextPrinter;
                m_view.AutoViewUnreadMessages = m_kiosk.AutoViewUnreadMessages;
                m_view.EnableAvailabilityFunctions = m_kiosk.EnableAvailabilityFunctions;
                m_view.AllowMinimise = m_kiosk.AllowMinimise;
                m_view.PrintActuals = m_kiosk.PrintActuals;
                m_view.PrintSchedules = m_kiosk.PrintSchedules;

                // Configuration-backed fields come from their own retrieval of the kiosk
                // configuration. Missing keys fall back to the defaults given: false for the
                // prompts, empty strings for text, 0 for connection type and true for ongoing
                // availability.
                IConfiguration kioskConfiguration = m_mngr.RetrieveKioskConfiguration( m_kiosk );
                m_view.IPAddress = kioskConfiguration.GetString( KioskConfigurationSwitches.IPAddress, string.Empty );
                m_view.IsBreakTakenPromptEnabled = kioskConfiguration.GetBoolean( KioskConfigurationSwitches.IsBreakTakenPromptEnabled, false );
                m_view.IsEarlyStartPromptEnabled = kioskConfiguration.GetBoolean( KioskConfigurationSwitches.IsEarlyStartPromptEnabled, false );
                m_view.IsLateFinishPromptEnabled = kioskConfiguration.GetBoolean( KioskConfigurationSwitches.IsLateFinishPromptEnabled, false );
                m_view.IsPromptForBreakTypesEnabled = kioskConfiguration.GetBoolean( KioskConfigurationSwitches.PromptForBreakType, false );
                m_view.ExternalReferenceCode = kioskConfiguration.GetString( KioskConfigurationSwitches.ExternalReferenceCode, string.Empty );
                m_view.ConnectionType = kioskConfiguration.GetInt( KioskConfigurationSwitches.ConnectionType, 0 ); // default value
                m_view.EnableOngoingAvailabilityFunctions = kioskConfiguration.GetBoolean( KioskConfigurationSwitches.EnableOngoingAvailabilityFunctions, true );

                // The kiosk's Site Id scopes which areas are offered for selection.
                AddKioskAreas( m_kiosk.Site.Id );
            }
        }

        // calls the view to show the areas that can be selected to make
        // part of a kiosk area
        private void AddKioskAreas(Guid siteId)
        {
            if( m_kiosk != null )
            {
                Collection<Area> areaList = a_mngr.RetrieveFilteredAreaList
                    (
                        siteId,
                        delegate( Area o )
                        {
                            // Keeps active areas whose parent is set and is not the site itself.
                            // An area directly under the site is left out, while one whose
                            // SuperAreaId is another area is offered.
                            return o.IsActive &&
                                        o.SuperAreaId != Guid.Empty &&
                                        o.SuperAreaId != siteId;
                        }
                    );

                foreach( Area a in areaList )
                {
                    m_view.AddArea( a );
                    // Each candidate is added to the view, and any area already in KioskAreas,
                    // matched by Id, is also marked as selected.
                    if( CollectionUtilities.Find<Area>( m_kiosk.KioskAreas, delegate( Area area ) { return area.Id == a.Id; } ) != null )
                    {
                        m_view.SelectKioskArea( a );
                    }
                }
            }
        }

        public void SetEnableAvailabilityFunctions( bool value )
        {
            if( m_kiosk != null )
            {
                m_kiosk.EnableAvailabilityFunctions = value;
                m_view.EnableAvailabilityFunctions = value;
            }
        }

        public void SetEnableOngoingAvailabilityFunctions( bool value )
        {
            if( m_kiosk != null )
            {
                // Stored only in the configuration, whereas SetEnableAvailabilityFunctions above
                // writes to the Kiosk object, so the two values are saved by different calls in
                // Edit.
                m_kioskConfiguration.SetProperty( KioskConfigurationSwitches.EnableOngoingAvailabilityFunctions, value );
                m_view.EnableOngoingAvailabilityFunctions = value;
            }
        }

        public void SetAllowMinimise( bool value )
        {
            if (m_kiosk != null)
            {
                m_kiosk.AllowMinimise = value;
                m_view.AllowMinimise = value;
            }
        }

        public void SetPrintSchedules( bool value )
        {
            if (m_kiosk != null)
            {
                m_kiosk.PrintSchedules = value;
                m_view.PrintSchedules = value;
            }
        }

        public void SetPrintActuals( bool value )
        {
            if (m_kiosk != null)
            {
                m_kiosk.PrintActuals = value;
                m_view.PrintActuals = value;
            }
        }

        public void SetIsDisplaySummaryScreen(bool value)
        {
            if( m_kiosk != null )
            {
                m_kiosk.DisplaySummaryScreen = value;
                m_view.DisplaySummaryScreen = value;
            }
        }

        public void SetScreenSaverTimeout( int timeout )
        {
            if( m_kiosk != null )
            {
                m_kiosk.Timeout = timeout;
                m_view.ScreenSaverTimeOut = timeout;
            }
        }


        public void SetAdminPIN( string pin )
        {
            if( m_kiosk != null )
            {
                if( pin == null ) pin = string.Empty;
                m_kiosk.AdminPin = pin;
                m_view.AdminPIN = pin;
            }
        }

        public void SetDeviceType(int deviceType)
        {
            if ( m_kiosk != null )
            {
                // Values outside 0 to 6 are replaced rather than rejected: 7 or -1 becomes 2 in
                // both the model and the view.
                if( deviceType < 0 || deviceType > 6 )
                {
                    deviceType = 2;
                }
                m_kiosk.DeviceType.Id = deviceType;
                m_view.DeviceType = deviceType;
            }
        }

        public void SetPaperSize(int size)
        {
            if( m_kiosk != null )
            {
                m_kiosk.PaperSize = size;
                m_view.PaperSize = size;
            }
        }

        public void SetGenericTextPrinter(bool b)
        {
            if( m_kiosk != null )
            {
                m_kiosk.IsGenericTextPrinter = b;
                m_view.GenericText = b;
            }
        }

        public void SetAutoViewUnreadMessages( bool b )
        {
            if( m_kiosk != null )
            {
                m_kiosk.AutoViewUnreadMessages = b;
                m_view.AutoViewUnreadMessages = b;
            }
        }

        public void SetFar( int far )
        {
            if( m_kiosk != null )
            {
                // Fingerprint reader values pass to the model and view without checks.
                m_kiosk.FingerprintReader.Far = far;
                m_view.FAR = far;
            }
        }

        public void SetThreshold( int threshold )
        {
            if( m_kiosk != null )
            {
                m_kiosk.FingerprintReader.Threshold = threshold;
                m_view.Threshold = threshold;
            }
        }

        public void SetImageDpi( int dpi )
        {
            if( m_kiosk != null )
            {
                m_kiosk.FingerprintReader.ImageDpi = dpi;
                m_view.ImageDpi = dpi;
            }
        }

        public void SetMinutiaCount( int minutiaCount )
        {
            if( m_kiosk != null )
            {
                m_kiosk.FingerprintReader.MinutiaCount = minutiaCount;
                m_view.Minutia = minutiaCount;
            }
        }

        public void SetAdjustActivities( bool value )
        {
            if( m_kiosk != null )
            {
                m_kiosk.AdjustActivities = value;
                m_view.AdjustActivities = value;
            }
        }

        // calls the view to be displayed
        public bool Edit( Guid kioskId )
        {
                                // Loads the kiosk by Id and defers to Edit(Kiosk); if Retrieve
                                // yields null, the method returns false without showing the view.
                                return Edit( m_mngr.Retrieve( kioskId ) );
        }

        // calls the view to be displayed
        public bool Edit( Kiosk kiosk )
        {
            if( kiosk != null )
            {
                // The view calls back into the setters through this reference while Display runs,
                // and the finally block clears it even if loading or saving throws.
                m_view.Presenter = this;

                try
                {
                    m_kiosk = kiosk;
                    // Retrieved together with the kiosk so that the configuration setters have a
                    // target; both fields stay assigned after Edit returns.
                    m_kioskConfiguration = m_mngr.RetrieveKioskConfiguration( m_kiosk );

                    SetView();

                    // When Display returns false, nothing is saved, but setter changes already
                    // made on the passed Kiosk object remain on it.
                    if( m_view.Display() )
                    {
                        // A Guid.Empty Id marks a kiosk that has not been stored yet, so it is
                        // created instead of updated.
                        if( m_kiosk.Id == Guid.Empty )
                        {
                            m_mngr.Create( m_kiosk );
                        } else
                        {
                            m_mngr.Update( m_kiosk.Id, m_kiosk );
                        }

                       // The configuration is written after the kiosk is saved, keyed by its
                       // ConfigurationName and the group id; if Create or Update throws, this step
                       // does not run.
                       m_mngr.ConfigureKiosk( m_kioskConfiguration, m_kiosk.ConfigurationName, m_groupId );
                        return true;
                    }
                }
                finally
                {
                    m_view.Presenter = null;
                }
            }
            // Reached for a null kiosk or a dialog that was not accepted.
            return false;
        }
    }
}
