/*
 * Fixed action labels for changes to users and groups. Each property returns the same literal text
 * every time, so anything that compares these labels must match the exact wording and case.
 */
namespace SelleZo.Sequence.Diagnostics
{
	internal static class ObsTraceActions
    {
        public static string UserAdded { get { return "User Added"; } }
        public static string UserModified { get { return "User Modified"; } }
        public static string UserMoved { get { return "User Moved"; } }
        public static string UserDeleted { get { return "User Deleted"; } }
        public static string UserGlobalAdministratorModified { get { return "User Global Administrator Changed"; } }
        public static string UserPasswordModified { get { return "User Password Changed"; } }
        public static string UserAddedToGroup { get { return "User added to group"; } }
        public static string UserRemovedFromGroup { get { return "User Removed From Group"; } }

        public static string GroupAdded { get { return "Group Added"; } }
        public static string GroupModified { get { return "Group Modified"; } }
        public static string GroupMoved { get { return "Group Moved"; } }
        public static string GroupDeleted { get { return "Group Deleted"; } }
    }
}
