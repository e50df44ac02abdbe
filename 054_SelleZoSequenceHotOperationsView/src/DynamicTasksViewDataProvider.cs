using System.Collections.Generic;
using System.Data;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Views;
using SelleZo.Sequence.Views.Data;

namespace SelleZo.Sequence.HotOperations.Views.Data
{
    /// <summary>
    /// Base for task views. The interface entry points forward to internal abstract methods, which
    /// a concrete provider must supply.
    /// </summary>
    internal abstract class DynamicTasksViewDataProvider : ViewDataProvider, IDynamicTasksViewDataProvider
    {
        /// <summary>
        /// The internal constructor keeps derivation within this assembly.
        /// </summary>
        internal DynamicTasksViewDataProvider()
        {
        }

        #region IDynamicTasksViewDataProvider implementation

        /// <summary>
        /// Get Tasks View
        /// </summary>
        /// <param name="settings"></param>
        /// <returns></returns>
        IDataReader IDynamicTasksViewDataProvider.GetView(ViewSettings settings)
        {
            // Plain forward to the subclass override.
            return GetView(settings);
        }

        /// <summary>
        /// Get column values for filter
        /// </summary>
        /// <param name="columnName"></param>
        /// <param name="settings"></param>
        /// <returns></returns>
        List<object> IDynamicTasksViewDataProvider.GetColumnValues(string columnName, ViewSettings settings)
        {
            // Plain forward to the subclass override.
            return GetColumnValues(columnName, settings);
        }

        #endregion IDynamicTasksViewDataProvider implementation

        #region Abstarct functions

        /// <summary>
        /// Get Tasks View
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
