/*
 * Holds persistence manager options; automatic index generation from the data source is always off
 * because the setter is private.
 */
using SelleZo.Sequence.Linq;

namespace SelleZo.Sequence.Data {
	public class EntityDataModelPersistenceManagerOptions : IPersistenceManagerOptions {
		public EntityDataModelPersistenceManagerOptions() {
			this.AutoGenerateIndexesBasedOnDataSource = false;
		}

		public bool AutoGenerateIndexesBasedOnDataSource { get; private set; }
	}
}
