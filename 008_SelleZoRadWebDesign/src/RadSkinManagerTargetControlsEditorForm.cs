/*
 * Collection editor for a RadSkinManager's target controls that wraps the base editing dialog in a
 * designer transaction with change notifications. The edit is thus recorded as one change on the
 * skin manager.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Drawing.Design;


namespace SelleZo.Rad.Web.Design
{
    internal class RadSkinManagerTargetControlsEditorForm : TelerikCollectionEditor
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="RadSkinManagerTargetControlsEditorForm"/> class.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <param name="component">The component.</param>
        public RadSkinManagerTargetControlsEditorForm(Type type, IComponent component)
            : base(type, component, "RadSkinManager")
        {
        }

        #endregion Constructors

        /// <summary>
        /// Restricts new entries created in the editor to TargetControl items.
        /// </summary>
        protected override Type[] CreateNewItemTypes()
        {
            return new Type[] { typeof(UI.TargetControl) };
        }

        /// <summary>
        /// Finds the skin manager either as the instance itself or as a RadSkinManagerActionList's
        /// component. With no provider or no manager, the value comes back unchanged and the base
        /// editor is never opened.
        /// </summary>
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            object objValue = value;
            IComponentChangeService changeService = null;

            DesignerTransaction ts = null;

            if (provider != null)
            {
                IDesignerHost host = (IDesignerHost)provider.GetService(typeof(IDesignerHost));
                UI.RadSkinManager grid = null;

                if (context.Instance is UI.RadSkinManager)
                {
                    grid = (UI.RadSkinManager)context.Instance;
                }
                else if(context.Instance is RadSkinManagerActionList)
                {
                    grid = (UI.RadSkinManager)((RadSkinManagerActionList)context.Instance).Component;
                }

                if (grid == null)
                    return objValue;
                ts = host.CreateTransaction("RadSkinManagerColumnsEditor");

                try
                {
                    changeService = (IComponentChangeService)provider.GetService(typeof(IComponentChangeService));
                    // Changing is raised before the dialog and Changed in the finally block, so
                    // the two notifications stay paired even when editing throws.
                    changeService.OnComponentChanging(grid, null);

                    try
                    {
                        objValue = base.EditValue(context, provider, value);
                    }
                    finally
                    {
                        changeService.OnComponentChanged(grid, null, null, null);
                    }
                    ts.Commit();
                }
                catch
                {
                    // Any exception from editing, notifying or committing cancels the transaction
                    // and is not rethrown; the method then returns whatever objValue holds at that
                    // point.
                    ts.Cancel();
                }

            }

            return objValue;
        }
    }
}
