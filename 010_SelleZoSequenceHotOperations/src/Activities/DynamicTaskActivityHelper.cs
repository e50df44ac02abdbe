/*
 * Supplies the dynamic task activity with its data sources and persistence managers. DataSources
 * lazily walks every container of the default entity model of the activity's data model and yields
 * only the queries whose kind is Table. GetPersistanceManagers builds a provider over the same
 * activity with a fresh set of default model options.
 */
using System.Collections;
using System.Collections.Generic;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Data.Modeling;
namespace SelleZo.Sequence.HotOperations.Activities
{
  internal sealed class DynamicTaskActivityHelper : EntityBoundActivityHelper
  {
    internal DynamicTaskActivityHelper(DynamicTaskActivity activity)
      : base(activity)
    {
    }

    private DynamicTaskActivity Activity => (base.Activity as DynamicTaskActivity);

    internal IEnumerable<IPersistenceManager> GetPersistanceManagers()
    {
      EntityDataModelPersistenceManagerOptions mgrOptions = new EntityDataModelPersistenceManagerOptions();
      return new EntityBoundActivityPersistenceManagerProvider(this.Activity, mgrOptions).GetPersistenceManagers();
    }

    protected internal override IEnumerable DataSources
    {
      get
      {
        // If the data model is not an EntityDataModel, or it has no default entity model, the list
        // stays empty and the sequence yields nothing.
        EntityDataModel dataModel = this.Activity.DataModel as EntityDataModel;
        List<EntityContainer> list = new List<EntityContainer>();
        EntityModel entityModel = dataModel?.GetDefaultEntityModel();
        if (entityModel != null)
          list.AddRange(entityModel.Containers);
        foreach (EntityContainer ec in list)
        {
          foreach (EntityQuery eq in ec.Queries)
          {
            // Queries of any other kind are skipped.
            if (eq.TypeKind == EntityQueryTypeKind.Table)
              yield return eq;
          }
        }
      }
    }
  }
}
