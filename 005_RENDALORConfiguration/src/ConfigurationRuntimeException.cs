/*
 * General configuration exception with the standard constructor set plus one that only wraps
 * another exception. That constructor lets a caught error be rethrown as this type with an empty
 * message, while the original stays available as InnerException.
 */
using System;
using System.Runtime.Serialization;
namespace RENDALOR.Configuration 
{
	/// <summary>
	/// Summary description for ConfigurationRuntimeException.
	/// </summary>
	[Serializable]
	public class ConfigurationRuntimeException : Exception
	{
        public ConfigurationRuntimeException()
        {

        }
        public ConfigurationRuntimeException(string message)
            : base(message)
        {

        }
        public ConfigurationRuntimeException(string message, Exception innerException)
            : base(message, innerException)
        {

        }
        /// <summary>
        /// The runtime calls this protected constructor when deserializing, so it must remain for
        /// the Serializable attribute to round-trip the exception.
        /// </summary>
        protected ConfigurationRuntimeException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {

        }

		/// <summary>
		/// Initializes a new instance of the <see cref="ConfigurationRuntimeException"/> class.
		/// </summary>
		/// <param name="ex">The specified exception object.</param>
		public ConfigurationRuntimeException(Exception ex)
            : base(string.Empty, ex)
        {

        }
	}
}
