/*
 * The serial settings of a kiosk's proximity card reader.
 */
using System;

namespace Workforce.LorlaTor.Core
{
    public class Proxy
    {
        public Guid KioskId { get; set; }
        public int Port { get; set; }
        public int BaudRate { get; set; }
        public int Parity { get; set; }
        public int DataBit { get; set; }
        public int StopBit { get; set; }
        public int Timeout { get; set; }
        public int RXBufferThreshold { get; set; }
    }
}
