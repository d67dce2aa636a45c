/*
 * Exception raised when a stored value cannot be turned into the requested type or shape, such as
 * number text that does not parse or a non-list value read through GetList; the parse error
 * travels as the inner exception.
 */
using System;
using System.Runtime.Serialization;
namespace RENDALOR.Configuration
{
	/// <summary>
	/// Represents the error when conversion occurs.
	/// </summary>
	[Serializable]
	public class ConversionException : Exception
	{

        public ConversionException()
        {

        }
        public ConversionException(string message)
            : base(message)
        {

        }
        public ConversionException(string message, Exception innerException)
            : base(message, innerException)
        {

        }
        protected ConversionException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {

        }
	}
}
