/*
 * Identifies one pipe server thread by its pipe name together with the OPC server it reads. Value
 * equality lets a newly built parameter find the existing thread in the dispatcher's dictionary.
 */
using System;

namespace OpcClientWrapper
{
    public sealed class PipeServerParameter : IEquatable<PipeServerParameter>
    {
        public string PipeName { get; set; }
        public OpcServerPath OpcServerPath { get; set; }

        public PipeServerParameter(OpcServerPath opcServerPath, string pipeName)
        {
            OpcServerPath = opcServerPath;
            PipeName = pipeName;
        }

        public bool Equals(PipeServerParameter other)
        {
            if ((PipeName != other.PipeName) || (!OpcServerPath.Equals(other.OpcServerPath)))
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

            return Equals((PipeServerParameter)obj);
        }

        public override int GetHashCode()
        {
            // Adds both hash codes; because Equals compares both the pipe name and the server
            // path, matching keys always produce equal sums.
            return PipeName.GetHashCode() + OpcServerPath.GetHashCode();
        }
    }
}
