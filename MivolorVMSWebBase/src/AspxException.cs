/*
 * Defines the exception type of this library, with the usual constructors for a message, an inner
 * exception, or serialized data.
 */
using System;
using System.Runtime.Serialization;

namespace Mivolor.VMS.WebBase
{
    [Serializable]
    public class AspxException : System.Exception
    {
        public AspxException()
            : base()
        {
        }

        public AspxException(String message, Exception e)
            : base(message, e)
        {

        }

        public AspxException(String message)
            : base(message)
        {

        }

        /// <summary>
        /// Rebuilds the exception from serialized data, so the [Serializable] type can be
        /// deserialized.
        /// </summary>
        protected AspxException(SerializationInfo serializationInfo, StreamingContext context)
            : base(serializationInfo, context)
        {

        }
    }
}
