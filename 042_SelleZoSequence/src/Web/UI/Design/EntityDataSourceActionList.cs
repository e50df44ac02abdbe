/*
 * Builds the smart-tag action list for an entity data source designer. It always offers a Query
 * Name picker. For the selected query it adds a where-parameter wizard and, for tables and views,
 * an order-by wizard. Every property it exposes reads and writes through the owning
 * EntityDataSourceDesignerBase, so edits follow the designer's change notifications.
 */
using SelleZo.Sequence.Data.Modeling;
using SelleZo.Sequence.Forms.Design;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Linq;

namespace SelleZo.Sequence.Web.UI.Design
{
    sealed class EntityDataSourceActionList : DesignerActionList
    {
        private EntityDataSourceDesignerBase designer;

        /// <summary>
        /// The list is bound to the designer's component, so GetService and the converter's
        /// component lookup resolve through that component's site.
        /// </summary>
        internal EntityDataSourceActionList(EntityDataSourceDesignerBase designer) : base(designer.Component)
        {
            this.designer = designer;
        }

        public override DesignerActionItemCollection GetSortedActionItems()
        {
            DesignerActionItemCollection items = new DesignerActionItemCollection();
            // "Query" must match the Query property below; the action panel finds it by name and
            // uses its EntityDataSourceQueryConverter for the dropdown.
            items.Add(new DesignerActionPropertyItem("Query", "Query Name", "Data"));

            // EntityQuery resolves the model on each call and yields null when no query name is
            // set or resolution fails. In those cases only the Query item is shown.
            EntityQuery query = designer.EntityQuery;
            if (query != null)
            {
                bool useParametersWizard = query.TypeKind != EntityQueryTypeKind.StoredProcedure;
                bool usesOrderByWizard = (query.TypeKind == EntityQueryTypeKind.Table || query.TypeKind == EntityQueryTypeKind.View);
                if (!usesOrderByWizard && query.IsParameterizable)
                {
                    // If there any regular parameters, use wizard.
                    useParametersWizard = query.Parameters.Any(p => p.Mask == EntityParameterMask.In || p.Mask == EntityParameterMask.ContainsParam);
                }

                if (useParametersWizard)
                {
                    DesignerActionMethodItem whereParamsMethodItem = new DesignerActionMethodItem(this, "ConfigureWhereParameters", "Configure Where Parameters", "Data");
                    // The flag is set for tables and views, the same condition as
                    // usesOrderByWizard, so the wizard can tell a table-style where clause from
                    // query parameters.
                    if (query.TypeKind == EntityQueryTypeKind.Table || query.TypeKind == EntityQueryTypeKind.View)
                        whereParamsMethodItem.Properties["IsTableQuery"] = "true";
                    items.Add(whereParamsMethodItem);
                }

                if (usesOrderByWizard)
                {
                    items.Add(new DesignerActionMethodItem(this, "ConfigureOrderBy", "Configure Order By Parameters", "Data"));
                }
            }

            IFormDesignerOptionService service = (IFormDesignerOptionService)GetService(typeof(IFormDesignerOptionService));
            // With automatic data source management on, every item built above, the Query picker
            // included, is marked AllowAssociate.
            if (service != null && service.Options.AutoManageDataSource)
            {
                foreach (var item in items)
                {
                    ((DesignerActionItem)item).AllowAssociate = true;
                }
            }
            return items;
        }

        public bool EnableDelete
        {
            get { return this.designer.EnableDelete; }
            set { this.designer.EnableDelete = value; }
        }

        public bool EnableInsert
        {
            get { return this.designer.EnableInsert; }
            set { this.designer.EnableInsert = value; }
        }

        public bool EnableUpdate
        {
            get { return this.designer.EnableUpdate; }
            set { this.designer.EnableUpdate = value; }
        }

        [TypeConverter(typeof(EntityDataSourceQueryConverter))]
        public string Query
        {
            get { return this.designer.QueryName; }
            set { this.designer.QueryName = value; }
        }

        public void ConfigureOrderBy()
        {
        }

        public void ConfigureWhereParameters()
        {
            
        }
    }
}
