using SelleZo.Sequence.Views;

namespace SelleZo.Sequence.Obs.Views.Users
{
    /// <summary>
    /// The engine's view of a group's members; CreateViewSettings hands out a MembersOfGroupViewSettings.
    /// </summary>
    public interface IMembersOfGroupViewService : IViewService
    {
    }
}
