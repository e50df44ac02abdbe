/*
 * Defines an activity that owns an entity data model for other activities to query, plus a helper
 * that supplies its persistence managers. The activity has no database data source of its own. Its
 * model is created as an ActivityEntityDataModel and is handed to IEntityBoundActivity callers by
 * casting to EntityDataModel. Both persistence managers and data-source enumeration are delegated
 * to a DataModelActivityHelper built around the activity.
 */
namespace SelleZo.Sequence.Activities
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Collections.Generic;
    using SelleZo.Sequence.ComponentModel;
    using SelleZo.Sequence.Data;
    using SelleZo.Sequence.Data.Modeling;

    [Serializable]
    [ActivityMetadata("{D7137EB3-9CD1-4949-BF73-5114BC1AE912}"),
     DeploymentActions(DeploymentName = "Activity", CanBeSelectedForImport = true),
	 RsDisplayName("CmDataModelActivityDisplayName"),
	 RsCategory("CmDataSection"),
	 ActivityImage("DataModelActivity.png"),
     RsDescription("CmDataModelActivityDescription"),
     Designer(
		"SelleZo.Sequence.Design.Web.UI.Activities.DataModel.DataModelActivityDesigner, SelleZo.Sequence.Extensions.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1",
		typeof(IWebWorkflowElementDesigner)),
     Designer(
		"SelleZo.Sequence.Design.Web.UI.Activities.DataModel.DataModelActivityWebDesigner, SelleZo.Sequence.Extensions.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1",
		typeof(IWebDesigner)),
     ToolboxBitmap(typeof(DataModelActivity), "Toolbox.Bitmaps.DataModelActivity.bmp"),
     TypeDescriptionProvider(typeof(ActivityTypeDescriptionProvider<DataModelActivity>))]
    [ActivityExecutionPersistenceMode(ActivityExecutionPersistenceMode.All)]
    public class DataModelActivity : OperationalActivity, IEntityBoundActivity
    {
        public DataModelActivity()
        { }

        [Browsable(false), IgnoreValidation]
        public override DbDataSourceDefinition DataSource
        {
            get { return null; }
        }

        [Browsable(true), RsCategory("CmDataSection"), RsDisplayName("CmDataModelDisplayName"),
        Editor("SelleZo.Sequence.Design.Web.UI.Editors.ActivityEntityDataModelWebUITypeEditor, SelleZo.Sequence.Extensions.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1", typeof(IWebUITypeEditor)),
        ValidationOrder(1), BasicUIBrowsable(true)]
        public override DataModel DataModel
        {
            // Returns the base value unchanged; the override exists to carry the editor, ordering
            // and browsing attributes.
            get { return base.DataModel; }
        }

        EntityDataModel IEntityBoundActivity.DataModel
        {
            // The cast succeeds for an EntityDataModel such as the one CreateDataModel returns; a
            // model of any other type throws InvalidCastException.
            get { return (EntityDataModel)this.DataModel; }
        }


        /// <summary>
        /// Sealed so derived activities cannot add a database data source.
        /// </summary>
        protected sealed override DbDataSourceDefinition CreateDataSource()
        {
            return null;
        }


        protected override DataModel CreateDataModel()
        {
            return new ActivityEntityDataModel();
        }


        /// <summary>
        /// Returns the view for this activity when rendered inside designers.
        /// </summary>
        /// <returns>ActivityView for this activity.</returns>
        public override ActivityView GetView()
        {
            return new EntityBoundActivityView(this);
        }


        protected override IEnumerable<IPersistenceManager> GetPersistanceManagers()
        {
            // Each call builds a new helper around this activity.
            return new DataModelActivityHelper(this).GetPersistenceManagers();
        }


        protected override IEnumerable<DbDataSourceDefinition> EnumerateDataSources()
        {
            // The helper object itself serves as the enumerable of data sources.
            return new DataModelActivityHelper(this);
        }


        /// <summary>
        /// Exposes the activity Id through the interface, which the delete activity stores as its
        /// target activity id.
        /// </summary>
        Guid IEntityBoundActivity.Id
        {
            get { return this.Id; }
        }

    }

    internal sealed class DataModelActivityHelper : EntityBoundActivityHelper
    {
        internal DataModelActivityHelper(DataBoundActivity activity)
            : base(activity)
        { }

        internal IEnumerable<IPersistenceManager> GetPersistenceManagers()
        {
            return new EntityBoundActivityPersistenceManagerProvider(this.Activity).GetPersistenceManagers();
        }
    }
}
