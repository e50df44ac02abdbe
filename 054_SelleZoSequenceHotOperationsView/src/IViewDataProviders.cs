/*
 * Declares the data-provider contracts behind the hot operations views. Each of the four view
 * providers returns its rows as a data reader and the values of one named column, both shaped by
 * the same view settings. The solutions provider uses those settings to read user solutions and
 * solution groups with role, each as a reader.
 */
using System.Collections.Generic;
using System.Data;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Views;

namespace SelleZo.Sequence.HotOperations.Views.Data
{
    // The data providers of the hot operations views, as the engine's persistence section lists
    // them.

    public interface IHotCasesViewDataProvider : IDataProvider
    {
        IDataReader GetView(ViewSettings settings);

        List<object> GetColumnValues(string columnName, ViewSettings settings);
    }

    public interface IDynamicTasksViewDataProvider : IDataProvider
    {
        IDataReader GetView(ViewSettings settings);

        List<object> GetColumnValues(string columnName, ViewSettings settings);
    }

    public interface IAssignedDynamicTasksViewDataProvider : IDataProvider
    {
        IDataReader GetView(ViewSettings settings);

        List<object> GetColumnValues(string columnName, ViewSettings settings);
    }

    public interface IAllocatedDynamicTasksViewDataProvider : IDataProvider
    {
        IDataReader GetView(ViewSettings settings);

        List<object> GetColumnValues(string columnName, ViewSettings settings);
    }

    public interface IHotOperationSolutionsDataProvider : IDataProvider
    {
        IDataReader GetUserSolutions(ViewSettings settings);

        IDataReader GetUserSolutionGroupsWithRole(ViewSettings settings);
    }
}
