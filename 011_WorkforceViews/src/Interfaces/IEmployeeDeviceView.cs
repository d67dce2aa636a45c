/*
 * Declares a disposable employee device view with an IP address and a face id, both as strings. It
 * is filled from whole sequences of kiosks and areas, has its presenter attached and removed, and
 * returns a bool from Display.
 */
using System;
using Workforce.LorlaTor.Core;
using Workforce.Views.Presenters;

namespace Workforce.Views.Interfaces
{
    public interface IEmployeeDeviceView : IDisposable
    {
        void AttachPresenter(EmployeeDevicePresenter presenter);
        bool Display();
        string IPAddress
        {
            get;
            set;
        }
        /// <summary>
        /// Devices and sites each arrive as one IEnumerable, so the view gets its full choice list
        /// in a single call.
        /// </summary>
        void InitialiseDevices(System.Collections.Generic.IEnumerable<Kiosk> kioskList);
        void InitialiseSites(System.Collections.Generic.IEnumerable<Area> siteList);
        void RemovePresenter();
        string FaceId
        { 
            get; 
            set; 
        }
    }
}
