using System;
using SelleZo.Sequence.Views;

namespace SelleZo.Sequence.Obs.Views.Groups
{
    /// <summary>
    /// What a group search reads: the text searched for (already escaped for a LIKE clause by the
    /// callers) and how it is matched, besides the page of the view settings.
    /// </summary>
    [Serializable]
    public class GroupSearchViewSettings : ViewSettings
    {
        public string SearchCriteria { get; set; }

        public GroupSearchMode SearchMode { get; set; }
    }
}
