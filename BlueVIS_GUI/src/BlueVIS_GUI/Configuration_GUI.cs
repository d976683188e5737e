/*
 * Holds the minimum column widths and default column counts for overview layouts, chosen by group
 * type: "fermenter" gets the fermenter values, while "group", null or any other text gets the
 * group values, e.g. getMinWidthOverviewColumn("reactor") returns 700.
 */
using BlueVIS_Middleware;

namespace BlueVIS_GUI
{
    public static class Configuration_GUI
    {
        /// <summary>
        /// These fields are public and writable, so a change affects every later call of both
        /// methods.
        /// </summary>
        public static int widthFermenter = 500;
        public static int widthGroup = 700;
        public static int defaultColoumnCountFermenter = 3;
        public static int defaultColoumnCountGroup = 2;

        public static int getMinWidthOverviewColumn(string group_type = "group")
        {
            switch (group_type)
            {
                case "fermenter":
                    return widthFermenter;
                case "group":
                    return widthGroup;
                default:
                    return widthGroup;
            }

        }

        public static int getDefaultColoumnCount(string group_type = "group")
        {
            switch (group_type)
            {
                case "fermenter":
                    return defaultColoumnCountFermenter;
                case "group":
                    return defaultColoumnCountGroup;
                default:
                    return defaultColoumnCountGroup;
            }
        }
    }//END
}
