/*
 * Lets the property grid edit a RadContextMenu's targets through the modal target editor rather
 * than an inline value editor. EditValue finds the component being edited, passes it to
 * RadContextMenuDesigner.InvokeTargetCollectionEditor and returns the menu's Targets. In every
 * other case the incoming value comes back unchanged.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms.Design;
using SelleZo.Rad.Web.UI;

namespace SelleZo.Rad.Web.Design
{
    internal class ContextMenuTargetComponentEditor
        : UITypeEditor
    {
        public ContextMenuTargetComponentEditor()
        {
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            // The editor service is only checked for presence here. The dialog itself is shown by
            // the designer helper.
            if ((provider != null) && ((IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService))) != null)
            {
                IComponent component = null;

                if (context.Instance is IComponent)
                {
                    component = (IComponent)context.Instance;
                }
                else if (context.Instance is object[])
                {
                    object[] instances = (object[])(context.Instance);
                    // When several objects are selected, only the first is considered and the rest
                    // are ignored.
                    if (instances[0] is IComponent)
                    {
                        component = (IComponent)instances[0];
                    }
                }

                if (component is RadContextMenu)
                {
                    RadContextMenu contextMenu = component as RadContextMenu;
                    if (contextMenu != null)
                    {
                        RadContextMenuDesigner.InvokeTargetCollectionEditor(contextMenu);
                        // The helper's boolean result is not checked, so Targets is returned
                        // whether the dialog was accepted or cancelled.
                        return contextMenu.Targets;
                    }
                }
            }

            return value;
        }

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            // Modal makes the grid show an ellipsis button that calls EditValue.
            return UITypeEditorEditStyle.Modal;
        }
    }
}
