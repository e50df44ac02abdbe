using System.Collections.Generic;
using System.Data;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Views;
using SelleZo.Sequence.Views.Data;

namespace SelleZo.Sequence.HotOperations.Views.Data
{
    /// <summary>
    /// Base for allocated-task views. The explicit interface members forward to internal abstract
    /// methods, so callers outside the assembly reach a concrete subclass only through the
    /// interface.
    /// </summary>
    internal abstract class AllocatedDynamicTasksViewDataProvider : ViewDataProvider, IAllocatedDynamicTasksViewDataProvider
    {
        /// <summary>
        /// An internal constructor means only types in this assembly can derive from this class.
        /// </summary>
        internal AllocatedDynamicTasksViewDataProvider()
        {
        }

        #region IAllocatedDynamicTasksViewDataProvider implementation

        /// <summary>
        /// Get the Allocated Relevant Hot Operations View
        /// </summary>
        /// <param name="settings"></param>
        /// <returns></returns>
        IDataReader IAllocatedDynamicTasksViewDataProvider.GetView(ViewSettings settings)
        {
            // Forwards unchanged, so the subclass decides what happens when the settings are of
            // the wrong type.
            return GetView(settings);
        }

        /// <summary>
        /// Get column values for filter
        /// </summary>
        /// <param name="columnName"></param>
        /// <param name="settings"></param>
        /// <returns></returns>
        List<object> IAllocatedDynamicTasksViewDataProvider.GetColumnValues(string columnName, ViewSettings settings)
        {
            // Returns whatever list the subclass builds. Nothing here checks the column name or
            // the settings.
            return GetColumnValues(columnName, settings);
        }

        #endregion IAllocatedDynamicTasksViewDataProvider implementation

        #region Abstarct functions

        /// <summary>
        /// Get the Allocated Relevant Hot Operations View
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
