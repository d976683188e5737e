/*
 * Defines the exceptions raised for a failed Modbus result and for XML that cannot be
 * deserialized.
 */
using System;
using System.Runtime.Serialization;
using WSMBS;

namespace VeldaDor
{
    [Serializable]
    public class ModbusResultException : Exception
    {
        /// <summary>
        /// Holds either an RTU Result or a TCP Result, typed as object, so callers must check which
        /// one it is.
        /// </summary>
        public object Result { get; set; }

        /// <summary>
        /// No message is passed to the base Exception; the detail lives only in Result.
        /// </summary>
        public ModbusResultException(Result rtuResult)
        {
            this.Result = rtuResult;
        }

        public ModbusResultException(WSMBT.Result tcpResult)
        {
            this.Result = tcpResult;
        }
    }

    [Serializable]
    public class XmlDeserializationException : Exception
    {

        public XmlDeserializationException() { }
        public XmlDeserializationException(string message) : base(message) { }
        public XmlDeserializationException(string message, Exception innerException) : base(message, innerException) { }
        protected XmlDeserializationException(
          System.Runtime.Serialization.SerializationInfo info,
          System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
    }


}
