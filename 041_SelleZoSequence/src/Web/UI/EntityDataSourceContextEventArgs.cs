using System;
using SelleZo.Sequence.Data;

namespace SelleZo.Sequence.Web.UI
{
    /// <summary>
    /// Represents the event arguments when the DataContext is created.
    /// </summary>
    public class EntityDataSourceContextEventArgs : EventArgs
    {

        /// <summary>
        /// Starts null and stays null unless a ContextCreating handler assigns a context.
        /// </summary>
        private DataContext dataContext;

        /// <summary>
        /// Initializes a new instance of the <see cref="EntityDataSourceContextEventArgs"/> class.
        /// </summary>
        public EntityDataSourceContextEventArgs()
        { 
        }

        /// <summary>
        /// Gets or sets the DataContext instance that will be used by EntityDataSource to perfoprm the query when selecting, inserting, updating or deleting data.
        /// </summary>
        /// <value>DataContext to use on EntityDataSource operations.</value>
        public DataContext DataContext
        {
            get
            {
                return dataContext;
            }
            set
            {
                dataContext = value;
            }
        }
    }
}
