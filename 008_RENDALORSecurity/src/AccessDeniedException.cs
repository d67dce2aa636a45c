/*
 * An exception type for a refused permission; it adds no members of its own and only forwards its
 * constructors to Exception.
 */
using System;
using System.Runtime.Serialization;

namespace RENDALOR.Security
{

    /// <summary>
    /// Serializable, and paired with the serialization constructor below, which hands the stored
    /// data back to Exception.
    /// </summary>
    [Serializable]
    public class AccessDeniedException : Exception
    {

        //
        // For guidelines regarding the creation of new exception types, see
        //    http://msdn.microsoft.com/library/default.asp?url=/library/en-us/cpgenref/html/cpconerrorraisinghandlingguidelines.asp
        // and
        //    http://msdn.microsoft.com/library/default.asp?url=/library/en-us/dncscol/html/csharp07192001.asp
        //

        public AccessDeniedException() { }
        public AccessDeniedException(string message) : base(message) { }
        public AccessDeniedException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
