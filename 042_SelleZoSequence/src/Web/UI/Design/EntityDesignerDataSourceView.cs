/*
 * The single design-time view behind EntityDataSourceDesignerBase.GetView. Its insert, update,
 * delete, paging and sorting answers all read the owning designer, so they follow the Enable*
 * properties set through the smart tag or grid. The schema is built fresh from the designer on
 * each request, and sample rows for the design surface are generated from that schema.
 */
using System.Collections.Generic;
using System.Web.UI.Design;
using System.Collections;
using SelleZo.Sequence.Web.UI;
using SelleZo.Sequence.Data.Modeling;
using SelleZo.Sequence.Utility;
using System.Web.UI.WebControls;

namespace SelleZo.Sequence.Web.UI.Design
{
    sealed class EntityDesignerDataSourceView : DesignerDataSourceView, IEntityDesignerDataSourceView
    {
        private EntityDataSourceDesignerBase owner;

        public EntityDesignerDataSourceView(EntityDataSourceDesignerBase designer, string viewName) : base(designer, viewName)
        {
            this.owner = designer;
        }

        public override bool CanDelete
        {
            // The owner exposes the component's EnableDelete setting, so a change in the action
            // list shows up here at once with no cached state.
            get { return this.owner.EnableDelete; }
        }

        public override bool CanInsert
        {
            get { return this.owner.EnableInsert; }
        }

        public override bool CanUpdate
        {
            get { return this.owner.EnableUpdate; }
        }

        public override bool CanPage
        {
            get { return this.owner.CanPage; }
        }

        public override bool CanRetrieveTotalRowCount
        {
            get { return this.owner.CanRetrieveTotalRowCount; }
        }

        public override bool CanSort
        {
            get { return this.owner.CanSort; }
        }

        public override IDataSourceViewSchema Schema
        {
            // A new schema object is built on each access from the owner's current query, so a
            // change of query name is reflected without invalidation.
            get { return new EntityDataSourceViewSchema(owner); }
        }

        public override System.Collections.IEnumerable GetDesignTimeData(int minimumRows, out bool isSampleData)
        {
            // Sample rows are built from the schema's fields; minimumRows and isSampleData pass
            // straight through to EntityDesignTimeData.
            return EntityDesignTimeData.CreateSampleDataTable((IEntityDataSourceViewSchema)this.Schema, minimumRows, out isSampleData);
        }

        IEntityDataSourceViewSchema IEntityDesignerDataSourceView.GetSchema()
        {
            // The unfiltered schema is the same object type that Schema returns, cast to its
            // entity-specific interface.
            return (IEntityDataSourceViewSchema)this.Schema;
        }

        IEntityDataSourceViewSchema IEntityDesignerDataSourceView.GetSchema(EntityDataSourceFieldSchemaFilter filter)
        {
            // The filter is passed into the schema so callers can get a subset of fields;
            // filtering is applied inside EntityDataSourceViewSchema.
            return new EntityDataSourceViewSchema(owner, filter);
        }
    }
}
