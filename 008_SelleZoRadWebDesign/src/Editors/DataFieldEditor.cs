using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Web.UI.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace SelleZo.Rad.Web.Design
{
    /// <summary>
    /// Drop-down editor of a data field property (on a control or its smart tag): lists the fields
    /// of the schema of the control's data source, read through the control's designer, and
    /// returns the picked one (the value stays when nothing is picked or no schema is known).
    /// </summary>
    public class DataFieldEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.DropDown;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            if (context == null || provider == null)
            {
                return value;
            }
            IWindowsFormsEditorService editorService = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
            IDataSourceViewSchema schema = GetSchema(context);
            if (editorService == null || schema == null)
            {
                return value;
            }
            IDataSourceFieldSchema[] fields = schema.GetFields();
            if (fields == null)
            {
                return value;
            }
            ListBox list = new ListBox();
            list.BorderStyle = BorderStyle.None;
            foreach (IDataSourceFieldSchema field in fields)
            {
                list.Items.Add(field.Name);
            }
            list.SelectedItem = value as string;
            list.Click += delegate { editorService.CloseDropDown(); };
            editorService.DropDownControl(list);
            return list.SelectedItem != null ? list.SelectedItem : value;
        }

        /// <summary>The schema of the control's data source, through the control's designer.</summary>
        private static IDataSourceViewSchema GetSchema(ITypeDescriptorContext context)
        {
            object instance = context.Instance;
            DesignerActionList actionList = instance as DesignerActionList;
            IComponent component = actionList != null ? actionList.Component : instance as IComponent;
            IDataBindingSchemaProvider provider = instance as IDataBindingSchemaProvider;
            if (provider == null && component != null && component.Site != null)
            {
                IDesignerHost host = (IDesignerHost)component.Site.GetService(typeof(IDesignerHost));
                if (host != null)
                {
                    provider = host.GetDesigner(component) as IDataBindingSchemaProvider;
                }
            }
            return provider != null ? provider.Schema : null;
        }
    }
}
