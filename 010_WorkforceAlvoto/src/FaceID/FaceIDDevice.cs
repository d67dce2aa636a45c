using System;
using System.Net;
using System.Runtime.InteropServices;
using Workforce.Alvoto.Core;

namespace Workforce.Alvoto.FaceID
{
    /// <summary>
    /// Handles communicationwith the HW Face ID access control clock
    /// </summary>
    public class FaceIDDevice : Device
    {
        /// <summary>
        /// The format expected by the device when sending or receiving Datetimes
        /// </summary>
        public static readonly String DateTimeFormat = "yyyy-MM-dd HH:mm:ss";

        private DeviceInfo m_deviceInfo;

        public FaceIDDevice() 
        {
            CommunicationType = "ip";
            DeviceType = DeviceType.HW_HDCP;
        }

        public FaceIDDevice(Guid id)
            : this()
        {
            DeviceID = id;
        }

        public FaceIDDevice(Guid id, IPAddress ip)
            : this(id)
        {
            IPAddress = ip;
        }

        public DeviceInfo CurrentDeviceInfo
        {
            get{return m_deviceInfo;}
            set{m_deviceInfo = value;}
        }
                
        /// <summary>
        /// Sends a command to the HW device
        /// </summary>
        /// <param name="command">The command to send to the device</param>
        /// <param name="provideCallback">True if expecting command to return progress up to a callback, false otherwise. 
        /// Note: Only certain requests provide a callback, specifyig true for an invalid request may cause a timeout</param>
        public override String SendCommand(String command, Boolean provideCallback)
        {
            if (IPAddress == null || DeviceID == Guid.Empty)
                throw new DeviceException("Device does not exist");

            String resultString = String.Empty;
            
            if (String.IsNullOrEmpty(command))
                return resultString;

            IntPtr pRecvBufZ = IntPtr.Zero;
            UInt32 nRecvLen = 0;
            
            String devInfo = String.Format(@"DeviceInfo(dev_id=""{0}"" dev_type=""{1}"" comm_type=""{2}"" ip_address=""{3}"")", 
                1, DeviceType, CommunicationType, IPAddress); // general DEV_INFO

            CallBack cb = null;
            if (provideCallback)
                cb = new CallBack(BeCalled);

            int result = HwDev_Execute(devInfo, devInfo.Length, command, command.Length, ref pRecvBufZ, ref nRecvLen, cb);
            
            resultString = Marshal.PtrToStringAnsi(pRecvBufZ);
            
            if (result != 0)
                throw new DeviceException(String.Format("{0} failure: {1} - {2}", command, result, resultString));

            return resultString;
        }
    }
}
