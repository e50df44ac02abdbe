using System.Collections.Specialized;
using System.Data;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Views;

namespace SelleZo.Sequence.HotOperations.Views.Data
{
    /// <summary>
    /// Unlike the view providers, this class implements IDataProvider itself and holds its own
    /// DataProvider, which is built from configuration.
    /// </summary>
    internal abstract class HotOperationSolutionsDataProvider : IDataProvider, IHotOperationSolutionsDataProvider
    {
        /// <summary>
        /// The internal constructor keeps derivation within this assembly.
        /// </summary>
        internal HotOperationSolutionsDataProvider()
        {
        }

        #region IHotOperationSolutionsDataProvider implementation

        /// <summary>
        /// Get HotOperation Solutions View
        /// </summary>
        /// <param name="settings"></param>
        /// <returns></returns>
        IDataReader IHotOperationSolutionsDataProvider.GetUserSolutions(ViewSettings settings)
        {
            // Plain forward to the subclass override.
            return GetUserSolutions(settings);
        }

        /// <summary>
        /// Get User a list of Solution groups with role
        /// </summary>
        /// <param name="settings"></param>
        /// <returns></returns>
        IDataReader IHotOperationSolutionsDataProvider.GetUserSolutionGroupsWithRole(ViewSettings settings)
        {
            // Plain forward to the subclass override.
            return GetUserSolutionGroupsWithRole(settings);
        }

        #endregion IHotOperationSolutionsDataProvider implementation

        #region Abstarct functions

        /// <summary>
        /// Get HotOperation Solutions View
        /// </summary>
        /// <param name="settings"></param>
        /// <returns></returns>
        internal abstract IDataReader GetUserSolutions(ViewSettings settings);

        /// <summary>
        /// Get User a list of Solution groups with role
        /// </summary>
        /// <param name="settings"></param>
        /// <returns></returns>
        internal abstract IDataReader GetUserSolutionGroupsWithRole(ViewSettings settings);

        #endregion Abstarct functions

        #region Protected properties

        /// <summary>
        /// This stays null until Initialize has run, so subclasses must not use it before then.
        /// </summary>
        protected DataProvider Provider { get { return provider; } }

        #endregion Protected properties

        #region IDataProvider Members

        /// <summary>
        /// This must be called before any query. It replaces any provider already created with a
        /// new one built from the given configuration.
        /// </summary>
        void IDataProvider.Initialize(NameValueCollection config)
        {
            this.provider = DataProviderFactory.Create(config);
        }

        #endregion IDataProvider Members

        #region Private fields

        /// <summary>
        /// Assigned only by Initialize.
        /// </summary>
        private DataProvider provider = null;

        #endregion Private fields
    }
}
