/*
 * Custom exception with the four standard constructors, including the protected serialization
 * constructor that restores an instance from SerializationInfo and StreamingContext when it is
 * deserialized.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace OPC_Config
{
    [Serializable]
    public class OpcConnectionException : Exception
    {
        public OpcConnectionException() { }
        public OpcConnectionException(string message) : base(message) { }
        public OpcConnectionException(string message, Exception innerException) : base(message, innerException) { }
        protected OpcConnectionException(
          SerializationInfo info,
          StreamingContext context) : base(info, context) { }
    }
}
