using System;
using SelleZo.Sequence.Views;

namespace SelleZo.Sequence.Obs.Views.Groups
{
    /// <summary>
    /// What a view of one group's employees reads: the group, and the text the employees' names
    /// are filtered by (already URL-encoded by the callers), besides the page of the view settings.
    /// </summary>
    [Serializable]
    public class GroupViewSettings : ViewSettings
    {
        public int GroupId { get; set; }

        public string EmployeeNameFilter { get; set; }
    }
}
