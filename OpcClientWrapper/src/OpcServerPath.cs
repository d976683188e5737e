/*
 * Names an OPC server by server name and machine, with value equality so that two separately built
 * instances holding the same strings match as keys, as they do inside PipeServerParameter.
 */
using System;

namespace OpcClientWrapper
{
    public sealed class OpcServerPath : IEquatable<OpcServerPath>
    {
        public string Server { get; set; }
        public string Machine { get; set; }

        public OpcServerPath(string server, string machine = "")
        {
            Server = server;
            Machine = machine;
        }

        #region IEquatable
        public bool Equals(OpcServerPath other)
        {
            if ((Server != other.Server) || (Machine !=other.Machine))
            {
                return false;
            }

            return true;
        }

        public override bool Equals(Object obj)
        {
            if (GetType() != obj.GetType())
            {
                return false;
            }

            return Equals((OpcServerPath)obj);
        }

        public override int GetHashCode()
        {
            // Joining the strings means ("ab", "") and ("a", "b") share a hash code, but Equals
            // still keeps them apart.
            return (Server + Machine).GetHashCode();
        }
        #endregion
    }
}
