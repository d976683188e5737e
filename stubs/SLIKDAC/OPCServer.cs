// Plain stand-in for the OPC DA client toolkit (NDI.SLIKDAC.Interop, a COM/ActiveX control), which can't be
// had here. It serves the items of the OPC servers described by a text file that the run supplies: the path
// in the environment variable OPC_SERVERS_FILE, else OpcServers.txt beside the program. One item a line,
// '#' starts a comment:
//     Server;ItemID;Value[;Quality[;CanonicalType[;AccessRights]]]     defaults: 192, 5 (double), 1 (read)
// Item IDs are browsed as branches split at '.'. Each read takes the file again, so a run can change values;
// the item's timestamp is the file's time. Only the members the suite calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace NDI.SLIKDAC.Interop
{
    public enum OPCDataSource { OPCCache = 1, OPCDevice = 2 }

    internal class ItemRecord
    {
        public string Server, ItemId;
        public object Value;
        public short Quality = 192, DataType = 5;
        public int AccessRights = 1;
        public DateTime TimeStamp;

        public static List<ItemRecord> ReadFile()
        {
            string path = Environment.GetEnvironmentVariable("OPC_SERVERS_FILE")
                ?? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "OpcServers.txt");
            var items = new List<ItemRecord>();
            if (!File.Exists(path)) return items;
            DateTime time = File.GetLastWriteTime(path);
            foreach (string line in File.ReadAllLines(path))
            {
                string[] f = line.Split('#')[0].Split(';').Select(s => s.Trim()).ToArray();
                if (f.Length < 3) continue;
                var item = new ItemRecord { Server = f[0], ItemId = f[1], TimeStamp = time };
                if (f.Length > 3) item.Quality = short.Parse(f[3], CultureInfo.InvariantCulture);
                if (f.Length > 4) item.DataType = short.Parse(f[4], CultureInfo.InvariantCulture);
                if (f.Length > 5) item.AccessRights = int.Parse(f[5], CultureInfo.InvariantCulture);
                item.Value = item.DataType == 8 ? f[2]
                    : Convert.ChangeType(f[2], TypeOf(item.DataType), CultureInfo.InvariantCulture);
                items.Add(item);
            }
            return items;
        }

        /// <summary>VARIANT type code to .NET type.</summary>
        static Type TypeOf(short vt) => vt switch
        {
            2 => typeof(short), 3 => typeof(int), 4 => typeof(float), 11 => typeof(bool), 16 => typeof(sbyte),
            17 => typeof(byte), 18 => typeof(ushort), 19 => typeof(uint), 20 => typeof(long), 21 => typeof(ulong),
            _ => typeof(double),
        };

        public static ItemRecord Find(string server, string itemId) =>
            ReadFile().FirstOrDefault(i => i.Server == server && i.ItemId == itemId);
    }

    public class OPCServer : Control, ISupportInitialize
    {
        internal const int UnknownItem = unchecked((int)0xC0040007);

        public AxHost.State OcxState { get; set; }
        public string ServerName { get; private set; } = string.Empty;
        public string ServerNode { get; private set; } = string.Empty;
        public OPCGroups OPCGroups { get; private set; }

        public void BeginInit() { }
        public void EndInit() { }

        public void Connect(string progId) => Connect(progId, string.Empty);

        public void Connect(string progId, string node)
        {
            if (!ItemRecord.ReadFile().Any(i => i.Server == progId))
                throw new COMException("Unknown OPC server " + progId, unchecked((int)0x800401F3));
            ServerName = progId;
            ServerNode = node;
            OPCGroups = new OPCGroups(this);
        }

        public void Disconnect()
        {
            ServerName = string.Empty;
            OPCGroups = null;
        }

        public IEnumerable GetOPCServers() => ItemRecord.ReadFile().Select(i => i.Server).Distinct().ToArray();

        /// <summary>
        /// The node argument is ignored, and the same servers come from the one file. The OPC
        /// client lists the servers found on the given node.
        /// </summary>
        public IEnumerable GetOPCServers(string node) => GetOPCServers();

        public OPCBrowser CreateBrowser() => new OPCBrowser(Items());

        internal List<ItemRecord> Items()
        {
            if (ServerName == string.Empty) throw new COMException("Not connected", unchecked((int)0x80004005));
            return ItemRecord.ReadFile().Where(i => i.Server == ServerName).ToList();
        }

        ItemRecord Item(string itemId) => Items().FirstOrDefault(i => i.ItemId == itemId)
            ?? throw new COMException("Unknown item " + itemId, UnknownItem);

        public void QueryAvailableProperties(string itemId, out int count, out int[] propertyIds,
            out string[] descriptions, out short[] dataTypes)
        {
            Item(itemId);
            propertyIds = new[] { 1, 2, 3, 4, 5 };
            descriptions = new[] { "Item Canonical Data Type", "Item Value", "Item Quality", "Item Timestamp", "Item Access Rights" };
            dataTypes = new short[] { 2, 12, 2, 7, 3 };
            count = propertyIds.Length;
        }

        public void GetItemProperties(string itemId, int count, int[] propertyIds, out object[] values, out int[] errors)
        {
            ItemRecord item = Item(itemId);
            values = new object[count];
            errors = new int[count];
            for (int i = 0; i < count; i++)
            {
                switch (propertyIds[i])
                {
                    case 1: values[i] = item.DataType; break;
                    case 2: values[i] = item.Value; break;
                    case 3: values[i] = item.Quality; break;
                    case 4: values[i] = item.TimeStamp; break;
                    case 5: values[i] = item.AccessRights; break;
                    default: errors[i] = unchecked((int)0xC004000D); break; // OPC_E_INVALID_PID
                }
            }
        }
    }

    public class OPCGroups
    {
        readonly OPCServer server;
        readonly List<OPCGroup> groups = new List<OPCGroup>();

        internal OPCGroups(OPCServer server) { this.server = server; }

        public OPCGroup Add(string name)
        {
            var group = new OPCGroup(server);
            groups.Add(group);
            return group;
        }

        public void RemoveAll() => groups.Clear();
    }

    public class OPCGroup
    {
        internal OPCGroup(OPCServer server) { OPCItems = new OPCItems(server); }

        public OPCItems OPCItems { get; }
    }

    public class OPCItems
    {
        readonly OPCServer server;
        readonly Dictionary<int, OPCItem> items = new Dictionary<int, OPCItem>();

        internal OPCItems(OPCServer server) { this.server = server; }

        public void AddItems(int count, string[] itemIds, int[] clientHandles, out int[] serverHandles, out int[] errors)
        {
            serverHandles = new int[count];
            errors = new int[count];
            List<ItemRecord> known = server.Items();
            for (int i = 0; i < count; i++)
            {
                if (known.Any(r => r.ItemId == itemIds[i]))
                {
                    serverHandles[i] = items.Count + 1;
                    items.Add(serverHandles[i], new OPCItem(server.ServerName, itemIds[i]));
                }
                else
                {
                    errors[i] = OPCServer.UnknownItem;
                }
            }
        }

        public OPCItem GetOPCItem(int serverHandle) =>
            items.TryGetValue(serverHandle, out OPCItem item) ? item : throw new ArgumentException("Invalid server handle");
    }

    public class OPCItem
    {
        readonly string server;

        internal OPCItem(string server, string itemId)
        {
            this.server = server;
            ItemID = itemId;
            Read(OPCDataSource.OPCDevice);
        }

        public string ItemID { get; }
        public object Value { get; private set; }
        public short Quality { get; private set; }
        public DateTime TimeStamp { get; private set; }

        /// <summary>Takes the item's current value from the file; an item gone from it reads as bad quality.</summary>
        public void Read(OPCDataSource source)
        {
            ItemRecord record = ItemRecord.Find(server, ItemID);
            Quality = record?.Quality ?? 0;
            if (record == null) return;
            Value = record.Value;
            TimeStamp = record.TimeStamp;
        }
    }

    /// <summary>Browses the item IDs as a tree of branches split at '.'; enumerates the last Show listing.</summary>
    public class OPCBrowser : IEnumerable
    {
        readonly List<ItemRecord> items;
        readonly List<string> position = new List<string>();
        List<string> listing = new List<string>();

        internal OPCBrowser(List<ItemRecord> items) { this.items = items; }

        IEnumerable<string[]> Below() => items.Select(i => i.ItemId.Split('.'))
            .Where(p => p.Length > position.Count && p.Take(position.Count).SequenceEqual(position));

        public void MoveToRoot() => position.Clear();

        public void MoveDown(string branch)
        {
            position.Add(branch);
            if (!Below().Any(p => p.Length > position.Count))
            {
                position.RemoveAt(position.Count - 1);
                throw new ArgumentException("No branch " + branch);
            }
        }

        public void ShowBranches() =>
            listing = Below().Where(p => p.Length > position.Count + 1).Select(p => p[position.Count]).Distinct().ToList();

        public void ShowLeafs(bool flat) =>
            listing = Below().Where(p => flat || p.Length == position.Count + 1)
                .Select(p => string.Join(".", p.Skip(position.Count))).ToList();

        public string GetItemID(string leaf) => string.Join(".", position.Concat(new[] { leaf }));

        public IEnumerator GetEnumerator() => listing.GetEnumerator();
    }
}
