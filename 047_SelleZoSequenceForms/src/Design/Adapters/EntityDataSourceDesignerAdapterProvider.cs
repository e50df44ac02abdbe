/*
 * Provides the form designer adapter for an entity data source control and reshapes its smart tag.
 * The provider returns an EntityDataSourceDesignerAdapter. That adapter's FilterActionList
 * recognizes two lists by type name and assembly. For the entity data source's own list, it
 * attaches client script calls to three known items and passes every item through. For the generic
 * data source designer list, it maps every item to null. Any other list goes to the base adapter.
 */
using System.Web.UI.Design;
using System.ComponentModel.Design;
using System.Web.UI;
using System.Web.UI.Design.WebControls;

namespace SelleZo.Sequence.Forms.Design.Adapters
{
    public class EntityDataSourceDesignerAdapterProvider : FormElementDesignerProvider
    {
        public EntityDataSourceDesignerAdapterProvider() : base() { }

        /// <summary>
        /// Ignores the designer host and builds the adapter from the control, its form element and
        /// the parent region adapter.
        /// </summary>
        public override FormElementDesigner CreateFormElementDesigner(IDesignerHost designerHost, System.Web.UI.Control control, IFormElement element, DesignerRegionAdapter parentRegionAdapter)
        {
            return new EntityDataSourceDesignerAdapter(control, element, parentRegionAdapter);
        }
    }

    public class EntityDataSourceDesignerAdapter : ControlDesignerAdapter
    {
        public EntityDataSourceDesignerAdapter(Control control, IFormElement element, DesignerRegionAdapter regionAdapter)
            : base(control, element, regionAdapter)
        {

        }

        protected override DesignerActionListWrapper FilterActionList(DesignerActionList actionList)
        {
            var type = actionList.GetType();

            // The entity list must come from the same assembly as the control's designer, so a
            // type from elsewhere with the same name is not treated as this list.
            if (type.FullName == "SelleZo.Sequence.Web.UI.Design.EntityDataSourceActionList" && type.Assembly == this.ControlDesigner.GetType().Assembly)
            {

                // The callback rewrites matching items in place and returns each item unchanged,
                // so no entity list item is removed.
                return new DesignerActionListWrapper(
                    actionList, (item) =>
                    {

                        if (item is DesignerActionMethodItem && ((DesignerActionMethodItem)item).MemberName == "ConfigureWhereParameters")
                        {
                            // The third script argument comes from the item's IsTableQuery
                            // property when it holds a string. Otherwise it falls back to false.
                            item.Properties["OnClientEvent"] = string.Format("javascript:configureWhereParameters(\"{0}\",\"{1}\", {2})", ElementIdPlaceHolder, RelatedElementIdPlaceHolder, item.Properties["IsTableQuery"] as string ?? "false");
                        }
                        else if (item is DesignerActionMethodItem && ((DesignerActionMethodItem)item).MemberName == "ConfigureOrderBy")
                        {
                            item.Properties["OnClientEvent"] = string.Format("javascript:configureOrderByParameters(\"{0}\", \"{1}\")", ElementIdPlaceHolder, RelatedElementIdPlaceHolder);
                        }
                        else if (item is DesignerActionPropertyItem && ((DesignerActionPropertyItem)item).MemberName == "Query")
                        {
                            item.Properties["OnClientEvent"] = string.Format("javascript:autoManageDsSelectQuery(\"{0}\", \"{1}\", this)", ElementIdPlaceHolder, RelatedElementIdPlaceHolder);
                        }

                        return item;
                    }
                );
            }
            // The generic data source designer list gets a callback that returns null for every
            // item, the same value WizardDesignerAdapter uses for items it does not keep.
            if (type.FullName == "System.Web.UI.Design.DataSourceDesigner+DataSourceDesignerActionList" && type.Assembly == typeof(System.Web.UI.Design.DataSourceDesigner).Assembly)
            {

                return new DesignerActionListWrapper(
                    actionList, (item) => null
                );
            }

            return base.FilterActionList(actionList);

        }
    }
}
