using SelleZo.Sequence.HotOperations.Views.Data;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Views;

namespace SelleZo.Sequence.HotOperations.Views
{
    // The hot operations portal (055) reads the solutions of a user and the groups in which the user
    // holds a role through these engine services. A host lists HotOperationSolutionsViewService under
    // sequence.engine/services and 054's IHotOperationSolutionsDataProvider under persistence.

    public interface IHotOperationSolutionsViewService
    {
        ViewSettings CreateViewSettings();

        ObjectDataReader GetUsersSolutionsView(ViewSettings settings);
    }

    public interface IHotOperationSolutionGroupsViewService
    {
        ViewSettings CreateViewSettings();

        ObjectDataReader GetUserSolutionGroupsWithRoleView(ViewSettings settings);
    }

    /// <summary>
    /// The solutions of a user (HotOperationSolutionsViewSettings) and the groups under a group in
    /// which a user holds a role (HotOperationSolutionGroupsViewSettings), over the persistence
    /// section's IHotOperationSolutionsDataProvider.
    /// </summary>
    public class HotOperationSolutionsViewService : HotOperationsViewService, IHotOperationSolutionsViewService, IHotOperationSolutionGroupsViewService
    {
        private IHotOperationSolutionsDataProvider Provider
        {
            get { return Engine.GetDataProviderWithCheck<IHotOperationSolutionsDataProvider>(); }
        }

        ViewSettings IHotOperationSolutionsViewService.CreateViewSettings()
        {
            return new HotOperationSolutionsViewSettings();
        }

        public ObjectDataReader GetUsersSolutionsView(ViewSettings settings)
        {
            return ReadView(Provider.GetUserSolutions(settings), settings);
        }

        ViewSettings IHotOperationSolutionGroupsViewService.CreateViewSettings()
        {
            return new HotOperationSolutionGroupsViewSettings();
        }

        public ObjectDataReader GetUserSolutionGroupsWithRoleView(ViewSettings settings)
        {
            return ReadView(Provider.GetUserSolutionGroupsWithRole(settings), settings);
        }
    }
}
