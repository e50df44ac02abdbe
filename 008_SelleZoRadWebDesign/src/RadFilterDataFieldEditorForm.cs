/*
 * Collection editor for a RadFilter's field editors, offering six field-editor types to add.
 * EditValue sets a header once if needed, then resolves the RadFilter from the edit context,
 * either directly or through its action list. It runs the base editor inside a designer
 * transaction, raising component changing and changed notifications around it so the designer
 * treats the filter as modified.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using SelleZo.Rad.Web.UI;

namespace SelleZo.Rad.Web.Design
{
    /// <summary>
    /// Form that accepts an unlimited number of RadFilterDataField fields on the RadFilterDataFieldCollectionEditor
    /// </summary>
    internal class RadFilterDataFieldEditorForm : TelerikCollectionEditor
    {
        #region Constructors

        /// <summary>
        /// Passes "RadFilter" as the third base argument, alongside the collection type and the
        /// owning component.
        /// </summary>
        public RadFilterDataFieldEditorForm(Type type, IComponent component)
            : base(type, component, "RadFilter")
        {
        }

        public RadFilterDataFieldEditorForm(Type type)
            : base(type)
        {
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Only these six types can be created from the editor's add list, in this order.
        /// </summary>
        protected override Type[] CreateNewItemTypes()
        {
            return new [] 
                { 
                    typeof (RadFilterTextFieldEditor), 
                    typeof (RadFilterNumericFieldEditor), 
                    typeof(RadFilterBooleanFieldEditor),
                    typeof (RadFilterDateFieldEditor),
                    typeof (RadFilterDropDownEditor),
                    typeof (RadFilterMaskedTextBoxEditor)
                };
        }
        #endregion

        #region Overrides

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            // When the header is not yet set, the context's instance is used if it is a
            // RadMaskedTextBox. Otherwise a new RadMaskedTextBox is passed to SetHeaderProperties.
            if (!IsHeaderSet())
            {
                var control = context.Instance as RadMaskedTextBox;
                if (control == null)
                {
                    control = new RadMaskedTextBox();
                }
                
                SetHeaderProperties(control, "RadFilter");
            }

            object returnValue = value;
            IComponentChangeService service = null;

            // got's to mark the filter as dirty explicitly to trigger designer-s logic
            if(provider != null)
            {
                var host = (IDesignerHost)provider.GetService(typeof (IDesignerHost));

                // The instance is either the RadFilter (property grid) or the action list (smart
                // tag). For the action list, its Component is taken as the filter.
                RadFilter control = null;
                if(context.Instance is RadFilter)
                {
                    control = (RadFilter)context.Instance;
                }
                else if(context.Instance is RadFilterActionList)
                {
                    control = (RadFilter)((RadFilterActionList)context.Instance).Component;
                }

                // With no filter to mark dirty, the original value is returned and no editor
                // opens. The same happens when provider is null.
                if((control == null))
                {
                    return returnValue;
                }

                var transaction = host.CreateTransaction("RadFilterDateFieldEditor");
                try
                {
                    service = (IComponentChangeService)provider.GetService(typeof(IComponentChangeService));
                    // Changing and changed bracket the edit. The finally block raises changed even
                    // if base.EditValue throws, so each changing notice has a matching changed.
                    service.OnComponentChanging(control, null);

                    try
                    {
                        returnValue = base.EditValue(context, provider, value);
                    }
                    finally
                    {
                        service.OnComponentChanged(control, null, null, null);
                    }

                    transaction.Commit();
                }
                catch
                {
                    // Any exception cancels the transaction and is swallowed. The method then
                    // returns returnValue, which is still the original value if editing failed.
                    transaction.Cancel();
                }
            }

            return returnValue;
        }
       
        #endregion
    }
}
