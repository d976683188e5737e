/*
 * Maps each member of ListOfRights to its numeric ID, display name and description through three
 * parallel dictionaries keyed by the enum. Callers look a right up by enum value in whichever
 * dictionary they need. A right missing from one dictionary throws KeyNotFoundException when it is
 * looked up there.
 */
using System.Collections.Generic;

namespace BlueVIS_Middleware
{
    /// <summary>
    /// The rights a role can grant, with the IDs, names and descriptions stored in the Rights table.
    /// </summary>
    public static class Rights
    {
        /// <summary>
        /// The enum's own values run from 0 to 7 and are not the stored IDs. For example,
        /// (int)UserConfiguration is 1 while RightsID gives 2, so IDs must always come from
        /// RightsID.
        /// </summary>
        public enum ListOfRights
        {
            OwnUserConfiguration,
            UserConfiguration,
            GroupConfiguration,
            RightsRolesConfiguration,
            ExternApplications,
            AlertAccept,
            AlertClear,
            UseMeasuring
        }

        /// <summary>
        /// IDs run from 1 to 8 without gaps, one per enum member. A new right needs an entry here
        /// and in both dictionaries below. The readonly modifier fixes only the reference, so
        /// entries can still be changed at run time.
        /// </summary>
        public static readonly Dictionary<ListOfRights, int> RightsID = new Dictionary<ListOfRights, int>
        {
            { ListOfRights.OwnUserConfiguration, 1 },
            { ListOfRights.UserConfiguration, 2 },
            { ListOfRights.GroupConfiguration, 3 },
            { ListOfRights.RightsRolesConfiguration, 4 },
            { ListOfRights.ExternApplications, 5 },
            { ListOfRights.AlertAccept, 6 },
            { ListOfRights.AlertClear, 7 },
            { ListOfRights.UseMeasuring, 8 }
        };

        public static readonly Dictionary<ListOfRights, string> RightsName = new Dictionary<ListOfRights, string>
        {
            { ListOfRights.OwnUserConfiguration, "Own user configuration" },
            { ListOfRights.UserConfiguration, "User configuration" },
            { ListOfRights.GroupConfiguration, "Group configuration" },
            { ListOfRights.RightsRolesConfiguration, "Rights and roles configuration" },
            { ListOfRights.ExternApplications, "External applications" },
            { ListOfRights.AlertAccept, "Accept alerts" },
            { ListOfRights.AlertClear, "Clear alerts" },
            { ListOfRights.UseMeasuring, "Use measurings" }
        };

        /// <summary>
        /// AlertAccept and AlertClear have the same text here as in RightsName.
        /// </summary>
        public static readonly Dictionary<ListOfRights, string> RightsDescription = new Dictionary<ListOfRights, string>
        {
            { ListOfRights.OwnUserConfiguration, "Edit the own user account" },
            { ListOfRights.UserConfiguration, "Create and edit user accounts" },
            { ListOfRights.GroupConfiguration, "Create, edit and delete groups" },
            { ListOfRights.RightsRolesConfiguration, "Edit roles and their rights, and the roles of users" },
            { ListOfRights.ExternApplications, "Open the configuration, key manager and service tools" },
            { ListOfRights.AlertAccept, "Accept alerts" },
            { ListOfRights.AlertClear, "Clear alerts" },
            { ListOfRights.UseMeasuring, "Start and stop measurings" }
        };
    }
}
