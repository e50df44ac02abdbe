using System;

namespace SelleZo.Sequence.Obs.Views.Groups
{
    /// <summary>
    /// How a group search matches its criteria. The designer (039) searches for any or the exact
    /// match; the studio (002) by name or path, display name or cost center.
    /// </summary>
    public enum GroupSearchMode
    {
        Any = 0,
        Exact = 1,
        ByName = 2,
        ByPath = 3,
        DisplayName = 4,
        CostCenter = 5
    }
}
