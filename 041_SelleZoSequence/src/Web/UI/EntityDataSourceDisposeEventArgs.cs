using System.ComponentModel;
using SelleZo.Sequence.Data;

namespace SelleZo.Sequence.Web.UI
{
    /// <summary>
    /// Represents the output parameters for the <see cref="EntityDataSource.ContextDisposing"/> event.
    /// </summary>
    public class EntityDataSourceDisposeEventArgs : CancelEventArgs
    {
        /// <summary>
        /// Fixed at construction and read-only. Handlers can still set the inherited Cancel.
        /// </summary>
        private DataContext dataContext;

        /// <summary>
        /// Initializes a new instance of the <see cref="EntityDataSourceDisposeEventArgs"/> class with the specified DataContext instance.
        /// </summary>
        /// <param name="dataContext">The DataContext instance that is going to dispose.</param>
        public EntityDataSourceDisposeEventArgs( DataContext dataContext )
        {
            this.dataContext = dataContext;
        }

        /// <summary>
        /// Gets the DataContext instance that is going to dispose.
        /// </summary>
        /// <value>The DataContext to be disposed.</value>
        public DataContext DataContext
        {
            get
            {
                return dataContext;
            }
        }
    }
}
