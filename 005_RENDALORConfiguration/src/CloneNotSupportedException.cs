/*
 * Exception type for a refused clone request, offering the usual empty, message and
 * message-with-cause constructors, plus the protected one the serializer calls to rebuild an
 * instance of a Serializable type.
 */
using System;
using System.Runtime.Serialization;
namespace RENDALOR.Configuration {
	/// <summary>
	/// Represents the error when cloning is not supported.
	/// </summary>
	[Serializable]
	public class CloneNotSupportedException : Exception
	{
        public CloneNotSupportedException()
        {

        }
        public CloneNotSupportedException(string message)
            : base(message)
        {

        }
        public CloneNotSupportedException(string message, Exception innerException)
            : base(message, innerException)
        {

        }
        protected CloneNotSupportedException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {

        }
	}
}
