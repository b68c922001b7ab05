using System;
using System.Runtime.Serialization;

namespace Microsoft.Samples.Office.STExplorer.Exceptions
{
    /// <summary>
    /// Thrown when a settings object could not be created in the loading domain;
    /// the inner exception holds the reason.
    /// </summary>
    [SerializableAttribute()] 
	public class ObjectCreationException : ApplicationException
	{
        #region Constructors

        /// <summary>
        /// Serialization constructor: without it the [Serializable] exception could not be rebuilt
        /// when deserialized.
        /// </summary>
        protected ObjectCreationException(SerializationInfo si, StreamingContext sc) 
            : base(si, sc) {}
        
        /// <summary>
        /// Callers read InnerException unguarded, so it must be non-null here.
        /// </summary>
        public ObjectCreationException(string message, Exception innerException) 
            : base (message, innerException) {}
        
        #endregion
	}
}
