using System;
using SelleZo.Sequence.Views;

namespace SelleZo.Sequence.Obs.Views.Users
{
    /// <summary>
    /// The filter of the members-of-a-group view: the group, and optionally a member's first or last name, e-mail,
    /// title, whether they manage the group, their role title in it, and only members with a role assigned.
    /// </summary>
    [Serializable]
    public class MembersOfGroupViewSettings : ViewSettings
    {
        public int GroupId { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string Email { get; set; }

        public string Title { get; set; }

        public bool? GroupManager { get; set; }

        public string GroupTitle { get; set; }

        public bool MembersAssignedRole { get; set; }
    }
}
