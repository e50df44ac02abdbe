using System.Collections.Generic;
using System.Data;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Views;
using SelleZo.Sequence.Views.Data;

namespace SelleZo.Sequence.HotOperations.Views.Data
{
    /// <summary>
    /// Base for assigned-task views. It follows the same split as the allocated provider: the
    /// interface entry points forward to internal abstract methods.
    /// </summary>
    internal abstract class AssignedDynamicTasksViewDataProvider : ViewDataProvider, IAssignedDynamicTasksViewDataProvider
    {
        /// <summary>
        /// The internal constructor limits subclasses to this assembly.
        /// </summary>
        internal AssignedDynamicTasksViewDataProvider()
        {
        }

        #region IAssignedDynamicTasksViewDataProvider implementation

        /// <summary>
        /// Get Assigned HotOperations View
        /// </summary>
        /// <param name="settings"></param>
        /// <returns></returns>
        IDataReader IAssignedDynamicTasksViewDataProvider.GetView(ViewSettings settings)
        {
            // Plain forward. Any null or type-mismatch handling lives in the override.
            return GetView(settings);
        }

        /// <summary>
        /// Get column values for filter
        /// </summary>
        /// <param name="columnName"></param>
        /// <param name="settings"></param>
        /// <returns></returns>
        List<object> IAssignedDynamicTasksViewDataProvider.GetColumnValues(string columnName, ViewSettings settings)
        {
            // Plain forward to the subclass override, with the same arguments.
            return GetColumnValues(columnName, settings);
        }

        #endregion IAssignedDynamicTasksViewDataProvider implementation

        #region Abstarct functions

        /// <summary>
        /// Get Assigned HotOperations View
        /// </summary>
        /// <param name="settings"></param>
        /// <returns></returns>
        internal abstract IDataReader GetView(ViewSettings settings);

        /// <summary>
        /// Get column values for filter
        /// </summary>
        /// <param name="columnName"></param>
        /// <param name="settings"></param>
        /// <returns></returns>
        internal abstract List<object> GetColumnValues(string columnName, ViewSettings settings);

        #endregion Abstarct functions
    }
}
