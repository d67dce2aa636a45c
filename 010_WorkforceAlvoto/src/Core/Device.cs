/*
 * Defines the common shape of a networked clock device and declares two calls into native
 * libraries. Subclasses such as FaceIDDevice set the identity, address, type and communication
 * fields, then implement SendCommand by formatting those fields into a device-description string
 * and passing it, with the command, to HwDev_Execute. DeviceTypeStringConverter turns DeviceType
 * values into their member names and back.
 */
using System;
using System.Net;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace Workforce.Alvoto.Core
{
    public abstract class Device
    {
        
        [DllImport("HDCP_Utils.dll", EntryPoint = "HDCP_Base64Decode", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        public static extern string HDCP_Base64Decode(string pInputInfo, ref UInt32 pSizeInput);

        /// <summary>
        /// FaceIDDevice treats any return value other than 0 as failure. It reads the reply through
        /// pRecvBuf as a native ANSI string. A null callback means no progress is reported.
        /// </summary>
        [DllImport("HwDevComm.dll", EntryPoint = "HwDev_Execute", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        public static extern int HwDev_Execute(string pDevInfoBuf, int nDevInfoLen, string pSendBuf, int nSendLen, ref IntPtr pRecvBuf, ref UInt32 pRecvLen, CallBack pFuncTotalDone);
        
        private Guid m_Guid;
        private IPAddress m_ipAddresss;
        private DeviceType m_deviceType;
        private String m_commType;

        public Guid DeviceID
        {
            get {return m_Guid;}
            set {m_Guid = value;}
        }

        public IPAddress IPAddress
        {
            get {return m_ipAddresss;}
            set {m_ipAddresss = value;}
        }

        public DeviceType DeviceType
        {
            get {return m_deviceType;}
            set {m_deviceType = value;}
        }

        public String CommunicationType
        {
            get {return m_commType;}
            set {m_commType = value;}
        }

        /// <summary>
        /// This is a progress hook that receives total and completed counts. FaceIDDevice wraps it
        /// in a CallBack only when provideCallback is true. The base version does nothing and
        /// returns 0.
        /// </summary>
        public virtual int BeCalled(UInt64 nTotal, UInt64 nDone)
        {
            return 0;
        }

        public abstract String SendCommand(String command, Boolean provideCallback);
    }

    public class DeviceTypeStringConverter : TypeConverter
    {
        public override Object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, Object value, Type destinationType)
        {
            // The cast runs before the destination check, so value must be a DeviceType whatever
            // the destination.
            DeviceType type = (DeviceType)value;
            if (destinationType == typeof(String))
            {
                switch(type)
                {
                    case DeviceType.HDCP_DEV:
                        return "HDCP_DEV";
                                        
                    case DeviceType.HW_HDCP:
                        return "HW_HDCP";
                }
            }
            return base.ConvertTo (context, culture, value, destinationType);
        }

        public override Object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, Object value)
        {
            if (value.GetType() == typeof(String))
            {
                // Matching is exact and case-sensitive, and any other string, including empty,
                // yields HDCP_DEV.
                if (value.Equals("HDCP_DEV"))
                    return DeviceType.HDCP_DEV;
                else if (value.Equals("HW_HDCP"))
                    return DeviceType.HW_HDCP;
                else
                    return DeviceType.HDCP_DEV;
            }
            return base.ConvertFrom (context, culture, value);
        }
    }
}
