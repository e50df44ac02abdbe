/*
 * Supplies a form activity's persistence managers through an
 * EntityBoundActivityPersistenceManagerProvider built over the wrapped activity; everything else
 * comes from EntityBoundActivityHelper.
 */
using System.Collections.Generic;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Data;

namespace SelleZo.Sequence.Forms.Activities
{
    internal sealed class FormActivityHelper : EntityBoundActivityHelper
    {
        internal FormActivityHelper(DataBoundActivity activity) : base(activity) { }
								
        internal IEnumerable<IPersistenceManager> GetPersistanceManagers()
        {
            var persistenceManagerProvider = new EntityBoundActivityPersistenceManagerProvider(this.Activity);

            return persistenceManagerProvider.GetPersistenceManagers();
        }
    }
}
