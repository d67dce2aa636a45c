/*
 * Exception the transports raise when a delivery fails. It is marked Serializable and offers the
 * standard four constructors, including the serialization one.
 */
using System;
using System.Runtime.Serialization;

namespace Workforce.LorlaTor.Services.Rosters.Transport
{
    [Serializable]
    public class TransportException : Exception
    {
        public TransportException() { }
        public TransportException(string message) : base(message) { }
        public TransportException(string message, Exception innerException) : base(message, innerException) { }
        public TransportException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
