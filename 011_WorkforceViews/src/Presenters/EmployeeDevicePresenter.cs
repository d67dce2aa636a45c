/*
 * Drives a view for choosing a kiosk device by site and showing that device's IP address. Display
 * attaches the presenter, fills the site list for the group id taken from configuration, shows the
 * view, and always detaches afterwards. SiteId must be set and InitialiseKioskList called before
 * UpdateIPAddress, because the kiosk list field stays null until then. FaceId is held as text by
 * the view, and DeviceId and SiteId are plain values the view sets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RENDALOR.Configuration;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services.Interfaces;
using Workforce.Views.Interfaces;


namespace Workforce.Views.Presenters
{
    public class EmployeeDevicePresenter : IDisposable
    {
        private IEmployeeDeviceView m_view = null;
        private IKioskManager m_kioskManager = null;
        private IAreaManager m_areaManager = null;
        /// <summary>
        /// Read once in the constructor and used only to pick which sites Display offers.
        /// </summary>
        private Guid m_groupId;      
        /// <summary>
        /// Built by InitialiseKioskList from a single RetrieveList call. The Where filter is lazy
        /// and runs again each time UpdateIPAddress enumerates it.
        /// </summary>
        private IEnumerable<Kiosk> m_kioskList;
        public EmployeeDevicePresenter(IKioskManager kioskManager, IAreaManager areaManager, 
             IEmployeeDeviceView view, IConfiguration configuration)
        {
            if (kioskManager == null)
                throw new ArgumentNullException("kioskManager");
            if (areaManager == null)
                throw new ArgumentNullException("areaManager");
            if (view == null)
                throw new ArgumentNullException("view");
            if (configuration == null )
                throw new ArgumentNullException("configuration");

            m_kioskManager = kioskManager;
            m_areaManager = areaManager;
            m_view = view;
            m_groupId = configuration.GetValue<Guid>(SiteSettingConfigSwitches.GroupId);
            
            // Writes "0" into the view through the FaceId setter, so the view starts with a face
            // id of zero.
            FaceId = 0;
            DeviceId = Guid.Empty;
            SiteId = Guid.Empty;
        }

        public int FaceId
        {
            // Convert.ToInt32 turns a null string into 0 but throws FormatException for text that
            // is not a number.
            get { return Convert.ToInt32(m_view.FaceId); }
            set { m_view.FaceId = value.ToString(); }
        }

        public Guid DeviceId { get; set; }
        public Guid SiteId { get; set; }    

        public bool Display()
        {
            // The finally block detaches the presenter even when InitialiseView or the view's
            // Display throws.
            m_view.AttachPresenter(this);
            try
            {
                InitialiseView();
                return m_view.Display();
            }
            finally
            {
                m_view.RemovePresenter();
            }
        }

        public void InitialiseKioskList()
        {
            // Keeps only the kiosks of SiteId whose DeviceType.Id equals 5.
            m_kioskList = m_kioskManager.RetrieveList(SiteId)
                             .Where(o => o.DeviceType.Id == 5);
            
            m_view.InitialiseDevices(m_kioskList);
        }

        public void UpdateIPAddress()
        {
            // When DeviceId matches no kiosk in the list, as with Guid.Empty, the IP address is
            // cleared.
            var selectedKiosk = m_kioskList.FirstOrDefault(o => o.Id == DeviceId);
            if (selectedKiosk == null)
            {
                m_view.IPAddress = string.Empty;
            }
            else
            {
                IConfiguration configuration = m_kioskManager.RetrieveKioskConfiguration(selectedKiosk);
                // A kiosk configuration without an IP address setting shows an empty string.
                m_view.IPAddress = configuration.GetString(KioskConfigurationSwitches.IPAddress, string.Empty);
            }
        }


        private void InitialiseView()
        {
            var siteList = m_areaManager.RetrieveSiteList(m_groupId);

            m_view.InitialiseSites(siteList);
        }


        
        /// <summary>
        /// Disposes the view, so the presenter cannot display again afterwards.
        /// </summary>
        public void Dispose()
        {
            m_view.Dispose();
        }
    }
}
