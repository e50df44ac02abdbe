/*
 * Lets the designer edit a RadPivotGrid's field collection through a collection editor that can
 * create only row, column, aggregate and report-filter fields. EditValue finds the grid either
 * directly from the context or through its designer action list. It then runs the base editor
 * inside a designer transaction, framed by component-changing and component-changed notifications,
 * so the design host records the edit against the grid.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Web.UI;
using System.Windows.Forms;
using SelleZo.Rad.Web.UI;
using Control = System.Web.UI.Control;

namespace SelleZo.Rad.Web.Design
{
    class RadPivotGridFieldEditorForm : TelerikCollectionEditor
    {
        public RadPivotGridFieldEditorForm(Type type, IComponent component, string title) : base(type, component, title) { }

        /// <summary>
        /// The editor offers exactly these four field types when a new item is added.
        /// </summary>
        protected override Type[] CreateNewItemTypes()
        {
            return new[]
            {
                typeof(PivotGridRowField),
                typeof(PivotGridColumnField),
                typeof(PivotGridAggregateField),
                typeof(PivotGridReportFilterField)
            };
        }


        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            object input = value;
            IComponentChangeService service = null;
            DesignerTransaction transaction = null;
            // With no service provider there is no host or change service, so the value comes back
            // unchanged.
            if (provider != null)
            {
                var host = (IDesignerHost)provider.GetService(typeof(IDesignerHost));
                RadPivotGrid control = null;

                // The editor can be opened from the grid's property grid or from its action list,
                // so both instance kinds resolve to the same grid.
                if (context.Instance is RadPivotGrid)
                {
                    control = (RadPivotGrid)context.Instance;
                }
                else if (context.Instance is RadPivotGridDesignerActionList)
                {
                    control = (RadPivotGrid)((RadPivotGridDesignerActionList)context.Instance).Component;
                }

                // Any other context instance returns the value without opening the editor.
                if (control == null) return input;
                transaction = host.CreateTransaction("RadPivotGridColumnsEditor");
                try
                {
                    service = (IComponentChangeService)provider.GetService(typeof(IComponentChangeService));
                    service.OnComponentChanging(control, null);
                    try
                    {
                        // The changed notification sits in the finally block, so it is raised even
                        // when the base editor throws.
                        input = base.EditValue(context, provider, value);
                    }
                    finally
                    {
                        service.OnComponentChanged(control, null, null, null);
                    }
                    transaction.Commit();
                }
                catch
                {
                    // A failure rolls back the transaction and is swallowed; input then still
                    // holds the original value.
                    transaction.Cancel();
                }
            }
            return input;
        }
    }
}
