/*
 * Lets the property grid edit a tag cloud's items by opening the tag cloud's collection editor as
 * a modal dialog. It finds the component from the grid context, taking the first object of a
 * multiple selection, runs RadTagCloudDesigner's collection editor on it and returns the control's
 * Items. In every other case the incoming value comes back unchanged.
 */
using System;
using System.Windows.Forms.Design;
using System.Drawing.Design;
using System.ComponentModel;

namespace SelleZo.Rad.Web.Design
{
    internal class TagCloudItemComponentEditor : UITypeEditor
    {
        public TagCloudItemComponentEditor()
        {
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            // Without a provider or an editor service nothing is opened and the original value is
            // returned.
            if ((provider != null) && (((IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService))) != null))
            {

                IComponent comp = null;
                if (context.Instance is IComponent)
                {
                    comp = (IComponent)context.Instance;
                }
                else if (context.Instance is object[])
                {
                    // With several objects selected, only the first one is checked and edited.
                    object[] objs = (object[])context.Instance;
                    if (objs[0] is IComponent)
                        comp = (IComponent)objs[0];
                }

                if (comp is UI.RadTagCloud)
                {
                    UI.RadTagCloud ctrl = comp as UI.RadTagCloud;
                    if (ctrl != null)
                    {
                        RadTagCloudDesigner.InvokeTargetCollectionEditor(ctrl);
                        // The control's own Items collection is returned, so edits made in the
                        // dialog become the new property value.
                        return ctrl.Items;
                    }
                }
            }

            return value;
        }

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            // Modal makes the property grid show an ellipsis button that calls EditValue.
            return UITypeEditorEditStyle.Modal;
        }
    }
}
