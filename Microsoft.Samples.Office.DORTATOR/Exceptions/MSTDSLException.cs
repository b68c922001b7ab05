/*
 * Defines the tool's exception types. MSTDSLException derives from ApplicationException, and
 * NotLoadedException and OZSmartTagTokenNotRegistered derive from it, so a single catch of the
 * base type covers both. Each type is marked serializable and offers the usual constructors: none,
 * a message, a message with an inner exception, and the SerializationInfo form used when an
 * exception is deserialized.
 */
using System;
using System.Runtime.Serialization;

namespace Microsoft.Samples.Office.DORTATOR.Exceptions
{
    [SerializableAttribute()] 
	public class MSTDSLException : ApplicationException
	{
        #region Constructors

        public MSTDSLException() {}
        
        /// <summary>
        /// Protected so that derived types can chain their own serialization constructors to it.
        /// </summary>
        protected MSTDSLException(SerializationInfo si, StreamingContext sc) 
            : base(si, sc) {}
        
        public MSTDSLException(string message) 
            : base(message) {}
        
        public MSTDSLException(string message, Exception innerException) 
            : base (message, innerException) {}
        
        #endregion
	}

    #region NotLoadedException
    /// <summary>
    /// Use this in recognizers and actions, and pass
    /// the message from the actual exception that 
    /// occurred.
    /// </summary>
    [SerializableAttribute()] 
    public sealed class NotLoadedException : MSTDSLException
    {
        #region Constructors

        public NotLoadedException() {}
        /// <summary>
        /// Private is enough here because the class is sealed and nothing can derive from it.
        /// </summary>
        private NotLoadedException(SerializationInfo si, 
            StreamingContext sc) : base (si, sc) {}
        
        public NotLoadedException(string message) 
            : base (message) {}
        
        public NotLoadedException(string message, Exception innerException) 
            : base (message, innerException) {}
        #endregion 
    }
    #endregion

    #region OZSmartTagTokenNotRegistered
    /// <summary>
    /// Specifically used to catch the error in the COM library
    /// indicating the OZSmartTagToken library is not registered.
    /// </summary>
    [SerializableAttribute()] 
    public class OZSmartTagTokenNotRegistered : MSTDSLException
    {
        #region Constructors

        public OZSmartTagTokenNotRegistered() {}
        private OZSmartTagTokenNotRegistered(SerializationInfo si, 
            StreamingContext sc) : base (si, sc) {}
        public OZSmartTagTokenNotRegistered(string message) 
            : base (message) {}
        public OZSmartTagTokenNotRegistered(string message, Exception innerException) 
            : base (message, innerException) {}
        #endregion 
    }
    #endregion
}
