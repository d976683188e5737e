// Plain stand-in for the OPC DA server toolkit (NDI.SLIKDA.Interop, a COM/ActiveX control), which can't be
// had here: there is no COM, so no OPC client of another process reaches this server. It keeps the tag table
// in memory (add, remove, set value/quality/time) and raises the server's events when its own methods
// ClientConnect, ClientDisconnect and Write are called, as the COM layer would for an OPC client.
// RegisterServer/UnregisterServer have no COM registry to write to and only succeed. Only the members the
// suite calls, plus the tag table's names and count.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;

namespace NDI.SLIKDA.Interop
{
    [Flags]
    public enum AccessPermissionsEnum
    {
        sdaReadAccess = 1, OPCAccessPermissionRead = 1, OPC_READABLE = 1, Access_Read = 1, slikRead = 1,
        sdaWriteAccess = 2, OPCAccessPermissionWrite = 2, OPC_WRITEABLE = 2, Access_Write = 2, slikWrite = 2,
        OPCAccessPermissionReadAndWrite = 3, slikReadWrite = 3,
    }

    public enum QualityEnum { OPC_QUALITY_BAD = 0, OPC_LIMIT_NOT = 0, OPC_QUALITY_GOOD = 0xC0 }

    public static class DefaultValues
    {
        /// <summary>No access paths.</summary>
        public static readonly object Add_AccessPaths = null;
    }

    public interface ISLIKTag
    {
        string Name { get; }
        short DataType { get; set; }
        int AccessPermissions { get; }
        object Value { get; }
        short Quality { get; }
        DateTime TimeStamp { get; }
        void SetVQT(object value, short quality, DateTime timeStamp);
    }

    public interface ISLIKTags : IEnumerable
    {
        int Count { get; }
        ISLIKTag this[string name] { get; }
        ISLIKTag Add(string name, int accessPermissions, object value, short quality, DateTime timeStamp, object accessPaths);
        void Remove(string name);
    }

    internal class SLIKTag : ISLIKTag
    {
        public string Name { get; set; }
        public short DataType { get; set; }
        public int AccessPermissions { get; set; }
        public object Value { get; private set; }
        public short Quality { get; private set; }
        public DateTime TimeStamp { get; private set; }

        public void SetVQT(object value, short quality, DateTime timeStamp)
        {
            Value = value;
            Quality = quality;
            TimeStamp = timeStamp;
        }
    }

    internal class SLIKTags : ISLIKTags
    {
        readonly Dictionary<string, SLIKTag> tags = new Dictionary<string, SLIKTag>();

        public int Count { get { lock (tags) return tags.Count; } }

        /// <summary>An unknown name throws, as the toolkit's collection does.</summary>
        public ISLIKTag this[string name]
        {
            get { lock (tags) return tags.TryGetValue(name, out SLIKTag tag) ? tag : throw new ArgumentException("Unknown tag " + name); }
        }

        public ISLIKTag Add(string name, int accessPermissions, object value, short quality, DateTime timeStamp, object accessPaths)
        {
            // A name added again keeps its one tag and takes the new settings.
            SLIKTag tag;
            lock (tags) if (!tags.TryGetValue(name, out tag)) tags.Add(name, tag = new SLIKTag { Name = name });
            tag.AccessPermissions = accessPermissions;
            tag.SetVQT(value, quality, timeStamp);
            return tag;
        }

        public void Remove(string name)
        {
            lock (tags) tags.Remove(name);
        }

        public IEnumerator GetEnumerator()
        {
            lock (tags) return tags.Values.ToList().GetEnumerator();
        }
    }

    public class SLIKServer : Control, ISupportInitialize
    {
        public class OnClientConnectEventArgs : EventArgs { public int NumClients { get; set; } }
        public class OnClientDisconnectEventArgs : EventArgs { public int NumClients { get; set; } }

        public class OnReadEventArgs : EventArgs
        {
            public int Count { get; set; }
            public int Result { get; set; }
            public int[] Errors { get; set; }
        }

        public class OnWriteEventArgs : OnReadEventArgs
        {
            public ISLIKTag[] Tags { get; set; }
            public object Values { get; set; }
        }

        public class OnWriteVQTEventArgs : OnReadEventArgs { }

        public delegate void OnClientConnectEventHandler(object sender, OnClientConnectEventArgs e);
        public delegate void OnClientDisconnectEventHandler(object sender, OnClientDisconnectEventArgs e);
        public delegate void OnReadEventHandler(object sender, OnReadEventArgs e);
        public delegate void OnWriteEventHandler(object sender, OnWriteEventArgs e);
        public delegate void OnWriteVQTEventHandler(object sender, OnWriteVQTEventArgs e);

        public event OnClientConnectEventHandler OnClientConnect;
        public event OnClientDisconnectEventHandler OnClientDisconnect;
        public event OnReadEventHandler OnRead;
        public event OnWriteEventHandler OnWrite;
        public event OnWriteVQTEventHandler OnWriteVQT;

        int numClients;

        public AxHost.State OcxState { get; set; }
        public string AppID { get; set; }
        public string CLSID { get; set; }
        public string AppName { get; set; }
        public string Description { get; set; }
        public string ProgID { get; set; }
        public string VendorName { get; set; }
        public ISLIKTags SLIKTags { get; } = new SLIKTags();
        public bool Running { get; private set; }

        public void BeginInit() { }
        public void EndInit() { }
        public void RegisterServer() { }
        public void UnregisterServer() { }
        public void StartServer() => Running = true;

        public void ClientConnect() => OnClientConnect?.Invoke(this, new OnClientConnectEventArgs { NumClients = ++numClients });

        public void ClientDisconnect() => OnClientDisconnect?.Invoke(this, new OnClientDisconnectEventArgs { NumClients = --numClients });

        /// <summary>
        /// A client's write: raises OnWrite with the tags and values; the items the handler accepts
        /// (result and error 0) take the new value with good quality. Returns the errors per item.
        /// </summary>
        public int[] Write(string[] names, object[] values)
        {
            var e = new OnWriteEventArgs
            {
                Count = names.Length, Errors = Enumerable.Repeat(unchecked((int)0x80004005), names.Length).ToArray(),
                Tags = names.Select(n => SLIKTags[n]).ToArray(), Values = values,
            };
            OnWrite?.Invoke(this, e);
            for (int i = 0; i < e.Count; i++)
            {
                if (e.Result == 0 && e.Errors[i] == 0) e.Tags[i].SetVQT(values[i], 192, DateTime.Now);
            }
            return e.Errors;
        }
    }
}
