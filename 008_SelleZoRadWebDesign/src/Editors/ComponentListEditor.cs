using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace SelleZo.Rad.Web.Design
{
    /// <summary>
    /// Drop-down editor of a string property whose values come from a list: lists the values, and
    /// the picked one is returned and, where the edited object is a smart-tag action list (whose
    /// property only reads the control), written to the control's property of the same name.
    /// </summary>
    public abstract class ComponentListEditor : UITypeEditor
    {
        /// <summary>The values offered for the control.</summary>
        protected abstract IList<string> GetValues(IComponent component);

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.DropDown;
        }

        protected static IComponent GetComponent(ITypeDescriptorContext context)
        {
            if (context == null)
            {
                return null;
            }
            DesignerActionList actionList = context.Instance as DesignerActionList;
            return actionList != null ? actionList.Component : context.Instance as IComponent;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            IComponent component = GetComponent(context);
            IWindowsFormsEditorService editorService = provider == null ? null
                : (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
            if (component == null || editorService == null)
            {
                return value;
            }
            ListBox list = new ListBox();
            list.BorderStyle = BorderStyle.None;
            foreach (string item in GetValues(component))
            {
                list.Items.Add(item);
            }
            list.SelectedItem = value as string;
            list.Click += delegate { editorService.CloseDropDown(); };
            editorService.DropDownControl(list);
            if (list.SelectedItem == null)
            {
                return value;
            }
            string picked = (string)list.SelectedItem;
            if (context.Instance is DesignerActionList && context.PropertyDescriptor != null)
            {
                PropertyDescriptor property = TypeDescriptor.GetProperties(component)[context.PropertyDescriptor.Name];
                if (property != null && !property.IsReadOnly)
                {
                    property.SetValue(component, picked);
                }
            }
            return picked;
        }
    }
}
