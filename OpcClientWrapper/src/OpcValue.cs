/*
 * Holds one reading of an OPC item (quality, value, item id and timestamp) and moves it across a
 * stream in a fixed binary layout, which the pipe server writes and the pipe client reads back. A
 * default instance stands for "nothing read": unknown quality, NaN value, empty id and
 * DateTime.MinValue.
 */
using NDI.SLIKDAC.Interop;
using System;
using System.IO;
using System.Text;

namespace OpcClientWrapper
{
    /// <summary>
    /// this class contains all needed information read from the opc server. 
    /// </summary>
    [Serializable()]
    public class OpcValue
    {
        public enum OpcItemQuality : int
        {
            unknown = -1,
            Bad = 0,
            Uncertain = 64,
            Good = 192
        }

        public OpcItemQuality Quality { get; set; } = OpcItemQuality.unknown;
        public double Value { get; set; } = double.NaN;
        public string ItemId { get; set; } = String.Empty;
        public DateTime TimeStamp { get; set; } = DateTime.MinValue;

        public OpcValue()
        {
        }

        public OpcValue(OPCItem opcItem)
        {
            Quality = (OpcItemQuality)opcItem.Quality;
            Value = Convert.ToDouble(opcItem.Value);
            ItemId = opcItem.ItemID;
            TimeStamp = opcItem.TimeStamp;
        }

        public void CopyValues(OpcValue opcValue)
        {
            Quality = opcValue.Quality;
            Value = opcValue.Value;
            ItemId = opcValue.ItemId;
            TimeStamp = opcValue.TimeStamp;
        }

        #region Serialization
        /// <summary>
        /// Field order is an Int32 quality, an 8-byte double, a length-prefixed UTF-8 string and an
        /// Int64 from ToBinary; Deserialize must read in exactly this order. The writer leaves the
        /// stream open so the pipe survives its disposal.
        /// </summary>
        public void Serialize(Stream stream)
        {
            using (BinaryWriter writer = new BinaryWriter(stream, Encoding.UTF8, true))
            {
                writer.Write((int)Quality);
                writer.Write(Value);
                writer.Write(ItemId ?? String.Empty);
                writer.Write(TimeStamp.ToBinary());
            }
        }

        public OpcValue Deserialize(Stream stream)
        {
            using (BinaryReader reader = new BinaryReader(stream, Encoding.UTF8, true))
            {
                OpcValue opcValue = new OpcValue();
                opcValue.Quality = (OpcItemQuality)reader.ReadInt32();
                opcValue.Value = reader.ReadDouble();
                opcValue.ItemId = reader.ReadString();
                opcValue.TimeStamp = DateTime.FromBinary(reader.ReadInt64());
                // The values are read into a fresh object and then copied onto this instance,
                // which is returned, so new OpcValue().Deserialize(stream) yields the received
                // reading.
                CopyValues(opcValue);
            }

            return this;
        }
        #endregion Serialization
    }
}
