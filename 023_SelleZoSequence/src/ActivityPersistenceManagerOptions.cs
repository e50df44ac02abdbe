using SelleZo.Sequence.Data;
using SelleZo.Sequence.Data.Indexes;

namespace SelleZo.Sequence
{
    /// <summary>
    /// Represents the options of an activity persistence manager.
    /// </summary>
    public class ActivityPersistenceManagerOptions : IPersistenceManagerOptions
    {
        /// <summary>
        /// Initializes a new instance of the ActivityPersistenceManagerOptions class.
        /// </summary>
        public ActivityPersistenceManagerOptions()
        {
            // The setter is private, so this option is always false for instances of this class.
            AutoGenerateIndexesBasedOnDataSource = false;
        }

        /// <summary>
        /// Gets or sets a value indicating whether to auto generate indexes that identifies data source.
        /// </summary>
        /// <value><c>true</c> if auto generate indexes based on data source; otherwise, <c>false</c>.</value>
        public bool AutoGenerateIndexesBasedOnDataSource { get; private set; }
    }
}
