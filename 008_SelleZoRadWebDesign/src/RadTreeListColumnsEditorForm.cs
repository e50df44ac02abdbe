/*
 * Collection editor for a tree list's columns. It offers the column types that can be added, and
 * it wraps the base editing dialog in a designer transaction with component-change notifications
 * on the owning RadTreeList. The owner is found from the context instance, which is either the
 * control itself or its designer action list.
 */
namespace SelleZo.Rad.Web.Design
{
    using System;
    using System.ComponentModel;
    using System.ComponentModel.Design;
    using System.Web.UI.Design;
    using System.Web.UI.WebControls;


    internal class RadTreeListColumnsEditorForm : TelerikCollectionEditor
    {
        public RadTreeListColumnsEditorForm(Type type, IComponent component) :
            base(type, component, "RadTreeList")
        {

        }

        #region Overrides

        /// <summary>
        /// New items can be any of these nine column types, listed in this order.
        /// </summary>
        protected override Type[] CreateNewItemTypes()
        {
            return new Type[]{
                typeof(SelleZo.Rad.Web.UI.TreeListBoundColumn),                
                typeof(SelleZo.Rad.Web.UI.TreeListCheckBoxColumn),
                typeof(SelleZo.Rad.Web.UI.TreeListTemplateColumn),
                typeof(SelleZo.Rad.Web.UI.TreeListDateTimeColumn),
                typeof(SelleZo.Rad.Web.UI.TreeListNumericColumn),
                typeof(SelleZo.Rad.Web.UI.TreeListButtonColumn),
                typeof(SelleZo.Rad.Web.UI.TreeListHyperLinkColumn),
                typeof(SelleZo.Rad.Web.UI.TreeListImageColumn),
                typeof(SelleZo.Rad.Web.UI.TreeListCalculatedColumn)};
        }
               

        /// <summary>
        /// The value comes back unchanged when there is no provider or no RadTreeList can be found.
        /// Otherwise it is whatever the base editor returned.
        /// </summary>
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            object returnValue = value;

            IComponentChangeService changeService = null;

            DesignerTransaction transaction = null;

            if (provider != null)
            {
                IDesignerHost designerHost = (IDesignerHost)provider.GetService(typeof(IDesignerHost));

                SelleZo.Rad.Web.UI.RadTreeList dataGrid = null;

                // The editor can be opened from the property grid, where the instance is the tree
                // list, or from the smart tag, where the instance is the action list and the tree
                // list is its Component.
                if (context.Instance is SelleZo.Rad.Web.UI.RadTreeList)
                    dataGrid = (SelleZo.Rad.Web.UI.RadTreeList)context.Instance;
                else if (context.Instance is RadTreeListDesignerActionList)
                    dataGrid = (SelleZo.Rad.Web.UI.RadTreeList)((RadTreeListDesignerActionList)context.Instance).Component;

                if (dataGrid == null)
                {
                    return returnValue;
                }

                // Groups the notifications and the edit into one designer transaction on the host.
                transaction = designerHost.CreateTransaction("RadTreeListColumnsEditor");

                try
                {
                    changeService = (IComponentChangeService)provider.GetService(typeof(IComponentChangeService));
                    // Changing is raised before the edit. Changed is raised in the finally block,
                    // so it follows even when the base editor throws.
                    changeService.OnComponentChanging(dataGrid, null);

                    try
                    {
                        returnValue = base.EditValue(context, provider, value);
                    }
                    finally
                    {
                        changeService.OnComponentChanged(dataGrid, null, null, null);
                    }

                    transaction.Commit();
                }
                catch
                {
                    // Any exception cancels the transaction and is not rethrown. If the base
                    // editor threw, returnValue still holds the original value.
                    transaction.Cancel();
                }
            }

            return returnValue;
        }

        #endregion

    }
    
}
