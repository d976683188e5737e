/*
 * Models a numbered communication line and its serializable twin. ComLine produces a ComLineConfig
 * through GetConfig, and each side's constructor copies the other's properties through
 * CopyPropertiesFrom, so LineNumber, Name, InterfaceType and ComPort travel both ways.
 * GetNewComLine picks the lowest line number not yet taken.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace VeldaDor
{
    [DebuggerDisplay("{Name} - {InterfaceType} - {ComPort}")]
    public class ComLine : ISerializableConfig
    {
        public int LineNumber { get; set; }
        public string Name { get; set; }
        public InterfaceType InterfaceType { get; set; }
        public string ComPort { get; set; }

        public ComLine()
        {
        }

        public ComLine(int lineNumber)
        {
            this.LineNumber = lineNumber;
            this.Name = $"Line{lineNumber}";
        }

        public ComLine(ComLineConfig comLineConfig)
        {
            this.CopyPropertiesFrom(comLineConfig);
        }

        public SerializedConfig GetConfig()
        {
            return new ComLineConfig(this);
        }

        public ComLine GetCopy()
        {
            var copy = new ComLine();
            copy.CopyPropertiesFrom(this);
            return copy;
        }

        public static ComLine GetNewComLine(List<ComLine> usedComLines)
        {
            IEnumerable<int> usedNumbers = usedComLines.Select(c => c.LineNumber);
            int count = usedComLines.Count + 2;
            int lowest = Enumerable.Range(1, count).Except(usedNumbers).Min();

            return new ComLine(lowest);
        }
    }

    public class ComLineConfig : SerializedConfig
    {
        public int LineNumber { get; set; }
        public string Name { get; set; }
        public InterfaceType InterfaceType { get; set; }
        public string ComPort { get; set; }

        public ComLineConfig()
        {
        }

        public ComLineConfig(ComLine comLine)
        {
            this.CopyPropertiesFrom(comLine);
        }
    }
}
