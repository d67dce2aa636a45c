namespace RENDALOR.Common.Messaging.Transport
{
    /// <summary>
    /// Where one document goes through an SmtpTransport, and under which subject.
    /// </summary>
    public class SmtpTransportArgument
    {
        public string Subject { get; set; }

        public string ToAddress { get; set; }
    }
}
