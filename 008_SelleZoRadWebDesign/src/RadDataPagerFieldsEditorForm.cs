/*
 * Collection editor for a data pager's Fields, offering six field types for new items. EditValue
 * finds the pager from the context, either directly or through the action list. It then runs the
 * base editor between component-changing and component-changed notifications inside one designer
 * transaction, which is committed on success and cancelled on any exception.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Web.UI;

using SelleZo.Rad.Web.UI;

namespace SelleZo.Rad.Web.Design
{
    class RadDataPagerFieldsEditorForm : TelerikCollectionEditor
    {
        public RadDataPagerFieldsEditorForm(Type type, IComponent component)
            : base(type, component, "RadDataPager") { }
        
 

        /// <summary>
        /// These six types are the only kinds of item the editor lets the user add.
        /// </summary>
        protected override System.Type[] CreateNewItemTypes()
        {
            return new Type[]
            {
                typeof(RadDataPagerButtonField),
                typeof(RadDataPagerPageSizeField),
                typeof(RadDataPagerTemplatePageField),
                typeof(RadDataPagerGoToPageField),
                typeof(RadDataPagerSliderField),
                typeof(RadDataPagerNumericPageSizeField)
            };
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            // The incoming collection is returned unchanged if there is no provider, if no pager
            // can be found, or if the edit throws.
            object returnValue = value;
            IComponentChangeService service = null;
            DesignerTransaction transaction = null;
            if (provider != null)
            {
                IDesignerHost host = (IDesignerHost)provider.GetService(typeof(IDesignerHost));
                RadDataPager dataPager = null;
                if (context.Instance is RadDataPager)
                {
                    dataPager = (RadDataPager)context.Instance;
                }
                else
                {
                    if (context.Instance is RadDataPagerActionList)
                    {
                        dataPager = (RadDataPager)((RadDataPagerActionList)context.Instance).Component;
                    }
                }
                if (dataPager == null)
                    return returnValue;
                // The transaction is created before the change notifications, so the changing,
                // edit and changed steps are all grouped under it.
                transaction = host.CreateTransaction("RadDataPagerFieldsEditor");
                try
                {
                    service = (IComponentChangeService)provider.GetService(typeof(IComponentChangeService));
                    service.OnComponentChanging(dataPager, null);
                    try
                    {
                        returnValue = base.EditValue(context, provider, value);
                    }
                    finally
                    {
                        // The changed notification is in a finally block, so it is raised even
                        // when the base editor throws, and always follows the changing call.
                        service.OnComponentChanged(dataPager, null, null, null);
                    }
                    transaction.Commit();
                }
                catch
                {
                    // Any exception cancels the transaction and is not rethrown, so returnValue
                    // keeps the original collection.
                    transaction.Cancel();
                }
            }
            return returnValue;
        }

    }
}
