/*
 * Groups serial communication settings (port, baud rate, data and stop bits, parity, timeout,
 * receive threshold) with the Guid of the kiosk they belong to.
 */
using System;

namespace Workforce.REST.DTO
{
    public class ProxyDTO
    {
        public int Port { get; set; }
        public int BaudRate { get; set; }
        public int DataBit { get; set; }
        public int StopBit { get; set; }
        public int Timeout { get; set; }
        public int RxBufferThreshold { get; set; }
        public int Parity { get; set; }
        public Guid KioskId { get; set; }
    }
}
