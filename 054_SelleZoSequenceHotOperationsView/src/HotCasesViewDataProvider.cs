using System.Collections.Generic;
using System.Data;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Views;
using SelleZo.Sequence.Views.Data;

namespace SelleZo.Sequence.HotOperations.Views.Data
{
    /// <summary>
    /// Base for hot-case views. The interface entry points forward to internal abstract methods,
    /// which concrete providers fill in.
    /// </summary>
    internal abstract class HotCasesViewDataProvider : ViewDataProvider, IHotCasesViewDataProvider
    {
        /// <summary>
        /// The internal constructor keeps derivation within this assembly.
        /// </summary>
        internal HotCasesViewDataProvider()
        {
        }

        #region IHotCasesViewDataProvider implementation

        /// <summary>
        /// Get the Hot Cases View
        /// </summary>
        /// <param name="settings"></param>
        /// <returns></returns>
        IDataReader IHotCasesViewDataProvider.GetView(ViewSettings settings)
        {
            // Plain forward. The result, including null, comes straight from the subclass.
            return GetView(settings);
        }

        /// <summary>
        /// Get column values for filter
        /// </summary>
        /// <param name="columnName"></param>
        /// <param name="settings"></param>
        /// <returns></returns>
        List<object> IHotCasesViewDataProvider.GetColumnValues(string columnName, ViewSettings settings)
        {
            // Plain forward to the subclass override.
            return GetColumnValues(columnName, settings);
        }

        #endregion IHotCasesViewDataProvider implementation

        #region Abstarct functions

        /// <summary>
        /// Get the Hot Cases View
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
