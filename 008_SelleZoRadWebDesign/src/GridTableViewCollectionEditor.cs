/*
 * Collection editor for a grid's table views at design time. Every item it adds is a new
 * GridTableView. Each editing session is wrapped in a designer transaction named
 * "DetailTablesEditor", with change notifications raised on the owning grid, so the designer can
 * record the session as one change. Without a service provider, the incoming value is returned
 * untouched.
 */
using System;
using System.ComponentModel.Design;
using System.ComponentModel;
using SelleZo.Rad.Web.UI;

namespace SelleZo.Rad.Web.Design
{
    internal class GridTableViewCollectionEditor : CollectionEditor
    {
        public GridTableViewCollectionEditor( Type type ) : base(type)
        {
        }

        protected override object CreateInstance( Type itemType )
        {
            // Returns a default GridTableView whatever itemType is requested.
            return new GridTableView();
        }

        public override object EditValue( ITypeDescriptorContext context, IServiceProvider provider, object value )
        {
            object result = value;

            if ( provider != null )
            {
                try
                {
                    IDesignerHost host = (IDesignerHost)provider.GetService(typeof(IDesignerHost));

                    // get the edited table view
                    GridTableView dtView = (GridTableView)context.Instance;

                    // Demarcate a transaction to contain the changes made to this control
                    DesignerTransaction transaction = host.CreateTransaction("DetailTablesEditor");

                    try
                    {
                        // Notify the ComponentChangeService that changes are about to be made
                        IComponentChangeService changeService = (IComponentChangeService)provider.GetService(typeof(IComponentChangeService));

                        // The changing notification is raised on the owning grid before the dialog
                        // opens. The changed notification is raised in the finally block, so the
                        // two stay paired even if the dialog throws.
                        changeService.OnComponentChanging(dtView.OwnerGrid, null);
                        try
                        {
                            result = base.EditValue(context, provider, value);
                        }
                        finally
                        {
                            changeService.OnComponentChanged(dtView.OwnerGrid, null, null, null);
                        }

                        // tell transaction it all went well
                        transaction.Commit();
                    }
                    catch
                    {
                        // A failure anywhere in the edit cancels the transaction. The exception is
                        // not rethrown, and result keeps the input value unless base.EditValue had
                        // already returned.
                        transaction.Cancel();
                    }
                }
                catch
                {
                }
            }

            return result;
        }
    }
}
