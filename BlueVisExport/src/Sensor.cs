/*
 * Holds one sensor's descriptive fields and the values fetched for it. ValueList receives
 * "time;value;;" lines for ToCsvOld, while DateToValue maps time text to value and UtcToLocal maps
 * the same time text to the shifted time; ToCsv joins sensors through these keys. All collections
 * start empty.
 */
using System.Collections.Generic;

namespace BlueVisExport
{
    public class Sensor
    {
        public string Fermenter { get; set; }
        public string Name      { get; private set; }
        public string Element   { get; private set; }
        public string Unit      { get; private set; }
        public string Id        { get; private set; }
        public string Serial    { get; private set; }
        public List<string> ValueList { get; set; }
        public List<string> DateList { get; set; }
        public Dictionary<string, string> DateToValue { get; set; }
        public Dictionary<string, string> UtcToLocal { get; set; }

        public Sensor(string fermenter, string name, string element, string unit, string id, string serial)
        {
            ValueList   = new List<string>();
            DateList    = new List<string>();
            DateToValue = new Dictionary<string, string>();
            UtcToLocal  = new Dictionary<string, string>();
            Fermenter   = fermenter;
            Name        = name;
            Element     = element;
            Unit        = unit;
            Id          = id;
            Serial      = serial;
        }
    }
}
