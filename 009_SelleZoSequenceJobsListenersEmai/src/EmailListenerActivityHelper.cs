/*
 * Supplies the email listener activity's persistence managers and its data source list by wrapping
 * the activity in the shared entity-bound helper.
 */
using System.Collections.Generic;

using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Data;

namespace SelleZo.Sequence.Jobs.Listeners.Email.Activities
{
    internal sealed class EmailListenerActivityHelper : EntityBoundActivityHelper
    {
        internal EmailListenerActivityHelper(DataBoundActivity activity)
            : base(activity)
        {
        }

        internal IEnumerable<IPersistenceManager> GetPersistenceManagers()
        {
            // The options are left at their defaults, and the provider works on the wrapped
            // Activity.
            EntityDataModelPersistenceManagerOptions options = new EntityDataModelPersistenceManagerOptions();
            EntityBoundActivityPersistenceManagerProvider persistenceManagerProvider = new EntityBoundActivityPersistenceManagerProvider(Activity, options);
            return persistenceManagerProvider.GetPersistenceManagers();
        }
    }
}
