using System;
using System.Linq;
using System.Collections.ObjectModel;
using Workforce.Views.Interfaces;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services;
using Workforce.LorlaTor.Services.Interfaces;
using RENDALOR.Configuration;
using RENDALOR.Security;

namespace Workforce.Views.Presenters
{
    // This class controls the flow of a KioskListView. It relies on the view to be set with
    // a user defined presenter which will call intermediate methods to provide control over 
    // the flow.
    public class KioskListPresenter : IDisposable
    {
        private IKioskListView m_view;
        private IAreaManager m_areaManager;
        private IConfiguration m_configuration;
        private IKioskManager  m_mngr;
        private SecurityManager m_securityManager;
        private Collection<Kiosk> m_kiosks = new Collection<Kiosk>(); 
        private Guid m_groupId;
        private Area m_currentSite; // provided at creation
        private Int32 m_maxKioskCount;
        // the kiosk security flags, under the names this screen checks them by
        private enum m_FunctionId { KiosksAdd = SecurityFlag.KiosksAdd, KiosksModify = SecurityFlag.KiosksEdit, KiosksRemove = SecurityFlag.KiosksDelete }

        // constructor(s)
        public KioskListPresenter
            (
                IKioskListView view, 
                IConfiguration configuration, 
                IKioskManager manager, 
                IAreaManager areaManager, 
                SecurityManager securityManager
            )
        {
            if( manager == null ) 
            {
                throw new ArgumentNullException
                    (
                        "manager",
                        "manager cannot be null"
                    );
            }
            m_mngr = manager;

            if( view == null ) 
            {
                throw new ArgumentNullException
                    (
                        "view",
                        "view cannot be null"
                    );
            }
            m_view = view;

            if( configuration == null ) throw new ArgumentNullException( "configuration" );
            m_configuration = configuration;

            if( areaManager == null ) throw new ArgumentNullException( "areaManager" );
            m_areaManager = areaManager;

            if( securityManager == null ) throw new ArgumentNullException( "securityManager" );
            m_securityManager = securityManager;

            this.m_groupId = this.m_configuration.GetValue<Guid>( SiteSettingConfigSwitches.GroupId );
            m_maxKioskCount = this.m_configuration.GetInt( SiteSettingConfigSwitches.RegistrationMaxKioskCount, 0 );
        }

        #region private helper code

        // helper method to display list of sites in view
        private void AddSites()
        {
            Collection<Area> areaList = m_areaManager.RetrieveSiteList( m_groupId );
            foreach( Area a in areaList )
            {
                if( m_currentSite == null ) m_currentSite = a;
                m_view.AddSite( a, (m_currentSite.Id == a.Id) );
            }
        }

        // helper method to display kiosks in view
        private void DisplayKiosks()
        {
            m_view.Clear();  // get rid of any exisiting entries

            m_kiosks = new Collection<Workforce.LorlaTor.Core.Kiosk>( m_mngr.RetrieveList( m_currentSite.Id ).ToList() );

            foreach( Kiosk k in m_kiosks )
            {
                m_view.AddKiosk( k );
            }
        }

        #endregion

        public Boolean CheckRegistration()
        {
            var totalRegisteredKioskCount = m_mngr.KioskCount( m_groupId );
            return totalRegisteredKioskCount < m_maxKioskCount;
        }

        #region public methods

        public void ChangeSite(Area site)
        {
            if( site != null )
            {
                m_currentSite = site;
                DisplayKiosks();
            }
        }

        // called by kiosk editor
        public void Display( Area site )
        {
            m_view.AttachPresenter( this );

            try
            {
                // set security
                m_view.IsEditEnabled = m_securityManager.HasAccessTo((int)m_FunctionId.KiosksModify);
                m_view.IsAddEnabled = m_securityManager.HasAccessTo( (int)m_FunctionId.KiosksAdd );
                m_view.IsDeleteEnabled = m_securityManager.HasAccessTo( (int)m_FunctionId.KiosksRemove );

                m_currentSite = (Area)site.Clone(); // protect the original site node

                AddSites();
                DisplayKiosks();
                // call the method to show the view.
                m_view.Display();
            }
            finally
            {
                m_view.RemovePresenter(); // remove the presenter.
            }
        }

        // edits a kiosk
        public Boolean EditKiosk( Kiosk kiosk )
        {
            if( !m_securityManager.HasAccessToAny((int)m_FunctionId.KiosksModify, (int)m_FunctionId.KiosksAdd) )
                throw new AccessDeniedException( "User does not have permissions to edit kiosk records" );


            // check that the kiosk exists and can be edited
            if (kiosk != null)
            {
                // find the kiosk
                int kioskPosition = m_kiosks.IndexOf( kiosk );
                if (kioskPosition != -1)
                {
                    // edit the kiosk
                    using (KioskDetailPresenter kdp = IoC.Resolve<KioskDetailPresenter>())
                    {
                        if (kdp.Edit(kiosk))
                        {
                            // then update the kioskPosition item in the kiosks collection
                            m_kiosks[kioskPosition] = m_mngr.Retrieve(kiosk.Id);

                            // call the update on the view
                            m_view.UpdateKiosk(m_kiosks[kioskPosition]);
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        public void NewKiosk()
        {
            if( !m_securityManager.HasAccessTo( (int)m_FunctionId.KiosksAdd ) )
                throw new AccessDeniedException( "User does not have permissions to edit kiosk records" );

            Kiosk kiosk = new Kiosk();
            kiosk.Site = (Area)m_currentSite.Clone();

            m_view.AddKiosk( kiosk ); // show new kiosk on list
            m_kiosks.Add( kiosk ); // add to collection of kiosks

            if( !EditKiosk( kiosk ) )  // show kiosk detail
            {   // removed from list and collection
                m_view.RemoveKiosk( kiosk );
                m_kiosks.Remove( kiosk );
            }
        }

        public void Delete( Kiosk kiosk )
        {
            if( !m_securityManager.HasAccessTo( (int)m_FunctionId.KiosksRemove ) )
            {
                throw new AccessDeniedException( "User does not have privileges to remove kiosks" );
            }

            if( kiosk != null )
            {
                m_mngr.Delete( kiosk.Id );
                m_view.RemoveKiosk( kiosk );
                m_kiosks.Remove( kiosk );
            }
        }

        public IKioskListView View
        {
            get
            {
                return m_view;
            }
        }

        public ReadOnlyCollection<Kiosk> KioskList
        {
            get
            {
                return new ReadOnlyCollection<Kiosk>( m_kiosks );
            }
        }

        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            m_view.Dispose();
        }

        #endregion
    }
}
