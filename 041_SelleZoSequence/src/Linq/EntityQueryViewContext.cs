using SelleZo.Sequence.Data;

namespace SelleZo.Sequence.Linq
{
    /// <summary>
    /// Reference to internal objects relevant to the query view
    /// </summary>
    internal sealed class EntityQueryViewContext
    {
        /// <summary>
        /// Carries the data context to the query view data and its derived copies; the reference is
        /// set once and never replaced.
        /// </summary>
        public EntityQueryViewContext(DataContext dataContext)
        {
            this.dataContext = dataContext;
        }

        private DataContext dataContext;

        internal DataContext DataContext
        {
            get
            {
                return dataContext;
            }
        }
    }
}
