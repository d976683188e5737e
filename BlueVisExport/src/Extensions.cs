/*
 * Builds CSV lines from sensors whose values have been fetched, plus small list helpers. ToCsv
 * merges every sensor's time-keyed dictionaries into one row per distinct time, in ascending
 * order, with one value column per sensor. ToCsvOld instead places sensors side by side as blocks
 * taken straight from each ValueList. The private helpers collect time keys and time mappings
 * across all sensors.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace BlueVisExport
{
    public static partial class Extensions
    {
        /// <summary>
        /// Length of the longest ValueList; 0 for an empty list.
        /// </summary>
        public static int MaxRowCount(this List<Sensor> sensorList)
        {
            var rowCount = 0;

            foreach (var sensor in sensorList)
            {
                if (sensor.ValueList.Count > rowCount)
                {
                    rowCount = sensor.ValueList.Count;
                }
            }

            return rowCount;
        }

        private static List<string> GetSortedDistinctDateList(this List<Sensor> sensors)
        {
            var result = new List<string>();

            foreach (var sensor in sensors)
            {
                result.AddRange(sensor.DateToValue.Keys);
            }

            // Time strings are parsed in the current culture, the same one that formatted them.
            // Sorting descending and then reversing gives ascending order, e.g. 10:00, 09:00
            // becomes 09:00, 10:00. A string that fails to parse throws FormatException.
            return result.Distinct().ToList().OrderByDescending(x => DateTime.Parse(x)).Reverse().ToList();
        }

        private static Dictionary<string, string> GetUnitedUtcToLocal(this List<Sensor> sensors)
        {
            var dict = new Dictionary<string, string>();

            foreach (var sensor in sensors)
            {
                // Union drops pairs that match in both key and value. One key with two different
                // values across sensors makes ToDictionary throw ArgumentException.
                dict = dict.Union(sensor.UtcToLocal).ToDictionary(e => e.Key, e => e.Value);
            }

            return dict;
        }

        public static string[] ToCsvOld(this List<Sensor> sensorList, TimeSpan timezone)
        {
            // Rows 0-6 hold sensor headers, row 7 is left empty, row 8 holds column titles and
            // values start at row 9.
            var csvFrame             = new string[sensorList.MaxRowCount() + 9];

            foreach (Sensor sensor in sensorList)
            {
                csvFrame[0]            += "Fermenter:;" + sensor.Fermenter + ";;";
                csvFrame[1]            += "Sensor:;"    + sensor.Name      + ";;";
                csvFrame[2]            += "Channel:;"   + sensor.Element   + ";;";
                csvFrame[3]            += "Unit:;"      + sensor.Unit      + ";;";
                csvFrame[4]            += "ID:;"        + sensor.Id        + ";;";
                csvFrame[5]            += "Serial:;"    + sensor.Serial    + ";;";

                // Offset hours are truncated toward zero: +5:30 prints UTC+5h and -3:30 prints
                // UTC-3h.
                if (timezone.TotalHours >= 0)
                {
                    csvFrame[6]        += "Timezone:;UTC+" + ((int)timezone.TotalHours).ToString() + "h;;";
                }
                else
                {
                    csvFrame[6]        += "Timezone:;UTC-" + (-(int)timezone.TotalHours).ToString() + "h;;";
                }

                csvFrame[8]            += "Timestamp;Value;;";

                for (var i = 0; i < sensor.ValueList.Count; i++)
                {
                    csvFrame[i + 9] += sensor.ValueList[i];
                }

                // Pads shorter sensors with empty cells so later blocks stay aligned; with 3 and 5
                // values, the first sensor gets ";;;" at rows 12 and 13.
                if (sensor.ValueList.Count < sensorList.MaxRowCount())
                {
                    for (var i = sensor.ValueList.Count; i < sensorList.MaxRowCount(); i++)
                    {
                        csvFrame[i + 9] += ";;;";
                    }
                }
            }

            return csvFrame;
        }

        public static List<string> ToCsv(this List<Sensor> sensorList, TimeSpan timezone)
        {
            var sortedDates = sensorList.GetSortedDistinctDateList();

            // Each header starts with its label and an empty cell, so sensor names line up above
            // the value columns that follow the two time columns.
            var csvFrame    = new List<string>()
            {
                "Fermenter:;;",
                "Sensor:;;",
                "Channel:;;",
                "Unit:;;",
                "Id:;;",
                "Serial:;;",
                "UTC;LocalTime;"
            };


            var utcToLoc    = sensorList.GetUnitedUtcToLocal();
            foreach (Sensor sensor in sensorList)
            {
                csvFrame[0] += sensor.Fermenter + ";";
                csvFrame[1] += sensor.Name      + ";";
                csvFrame[2] += sensor.Element+ ";";
                csvFrame[3] += sensor.Unit   + ";";
                csvFrame[4] += sensor.Id     + ";";
                csvFrame[5] += sensor.Serial + ";";
            }

            foreach (var date in sortedDates)
            {
                // A missing mapping leaves dateUtc null, which becomes an empty cell.
                utcToLoc.TryGetValue(date, out string dateUtc);

                var tmpRow = date + ";" + dateUtc + ";";

                foreach (var sensor in sensorList)
                {
                    // A sensor with no value at this time gets an empty cell; A=1.5 with B missing
                    // gives "time;shifted;1.5;;".
                    sensor.DateToValue.TryGetValue(date, out string value);

                    tmpRow += value + ";";
                }

                csvFrame.Add(tmpRow);
            }

            return csvFrame;
        }


        /// <summary>
        /// Matches by exact, case-sensitive name; returns false for an empty list.
        /// </summary>
        public static bool Contains(this List<Fermenter> fermenterList, string name)
        {
            foreach (var fermenter in fermenterList)
            {
                if (fermenter.Name == name)
                {
                    return true;
                }
            }

            return false;
        }
	}
}
