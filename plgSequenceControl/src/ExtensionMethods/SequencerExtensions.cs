/*
 * Supplies helpers for the sequencer: DataTable output columns, comparison delegates that
 * EventSwitch selects by its Comparer value, and generic XML loading.
 */
using System;
using System.Data;
using System.Windows.Forms.DataVisualization.Charting;
using System.Xml.Serialization;

namespace ExtensionMethods
{
    public static class SequencerExtensions
    {
        public static string AddOutputColumn(this DataTable table, int columnNo)
        {
            // columnNo is zero-based but the name is one-based: 0 gives "Output_1".
            string columnName = $"Output_{columnNo + 1}";
            DataColumn dc = new DataColumn()
            {
                DataType = typeof(double),
                ColumnName = columnName,
                AutoIncrement = false,
                Caption = columnName,
                DefaultValue = 0,
                ReadOnly = false,
                Unique = false
            };
            table.Columns.Add(dc);
            return columnName;
        }

        public static Func<double, double, bool> GreaterThan()
        {
            return (a, b) => a > b;
        }

        public static Func<double, double, bool> EqualTo()
        {
            // Exact floating-point equality, so a parameter fires an Equal switch only at
            // precisely CompareValue.
            return (a, b) => a == b;
        }

        public static Func<double, double, bool> LessThan()
        {
            return (a, b) => a < b;
        }

        public static T Deserialize<T>(string fileName)
        {
            T t;
            var serialzer = new XmlSerializer(typeof(T));
            try
            {
                using (var sr = System.IO.File.OpenText(fileName))
                {
                    t = (T)serialzer.Deserialize(sr);
                }
                return t;
            }
            catch (InvalidOperationException)
            {
                // Rethrows parse errors unchanged; the reader is already closed.
                throw;
            }
        }
    }

}
