using System;
using SelleZo.Sequence.Views;

namespace SelleZo.Sequence.Obs.Views.Groups
{
    /// <summary>
    /// The view service that searches the organisation's groups: its settings are a
    /// <see cref="GroupSearchViewSettings"/> (what to look for, how, which page).
    /// </summary>
    public interface IGroupSearchService : IViewService
    {
    }
}
