/*
 * Exception raised by the configuration getters when a key has no value and no default applies,
 * such as GetValue without a default, GetBoolean(key), or GetString when IsThrowErrorOnMissing is
 * set.
 */
using System;
using System.Runtime.Serialization;
namespace RENDALOR.Configuration
{
	/// <summary>
	/// Summary description for NoSuchElementException.
	/// </summary>
	[Serializable]
	public class NoSuchElementException : Exception
	{
        public NoSuchElementException()
        {

        }
        public NoSuchElementException(string message)
            : base(message)
        {

        }
        public NoSuchElementException(string message, Exception innerException)
            : base(message, innerException)
        {

        }
        protected NoSuchElementException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {

        }
	}
}
