using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Collections.Generic;
using SelleZo.Rad.Web.UI;
using SelleZo.Rad.Web.UI.ODataSource;

namespace SelleZo.Rad.Web.Design
{
    /// <summary>
    /// Allows picking a data model of the referenced OData data source from a drop-down list.
    /// </summary>
    class ODataModelFieldEditor : UITypeEditor
    {
        ///<summary>Gets the editor style used by the <see cref="M:System.Drawing.Design.UITypeEditor.EditValue(System.IServiceProvider,System.Object)"></see> method.</summary>
        ///<returns>A <see cref="T:System.Drawing.Design.UITypeEditorEditStyle"></see> value that indicates the style of editor used by <see cref="M:System.Drawing.Design.UITypeEditor.EditValue(System.IServiceProvider,System.Object)"></see>. If the <see cref="T:System.Drawing.Design.UITypeEditor"></see> does not support this method, then <see cref="M:System.Drawing.Design.UITypeEditor.GetEditStyle"></see> will return <see cref="F:System.Drawing.Design.UITypeEditorEditStyle.None"></see>.</returns>
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.DropDown;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            // The context instance must implement IODataActionList, or this throws a
            // NullReferenceException.
            string odataSourceID = (context.Instance as IODataActionList).ODataSourceID;
            RadODataDataSource odataSource = FindDataSource(odataSourceID, context);
            List<string> models= new List<string>();
            if (odataSource != null)
            {
                foreach(DataModel dm in odataSource.Schema)
                {
                    models.Add(dm.ModelID);
                }
            }
            // The list holds the model IDs of the matching data source, and it is empty when no
            // data source is found.
            ListBox listBox =new ListBox();

            listBox.BorderStyle = BorderStyle.None;
            listBox.DataSource = models.ToArray();
            // Setting SelectedValue preselects the current model when it is in the list.
            listBox.SelectedValue = value;
            IWindowsFormsEditorService editorService =(IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
            // A selection stores the text through the captured value and closes the drop-down. The
            // handler must be attached before the drop-down opens.
            listBox.SelectedIndexChanged += (object sender, EventArgs e) => 
            {
                value= listBox.Text;
                editorService.CloseDropDown();
            };
            editorService.DropDownControl(listBox);
            return base.EditValue(context, provider, value);
        }

        private RadODataDataSource FindDataSource(string odataSourceID, ITypeDescriptorContext context)
        {
            // The first RadODataDataSource whose ID matches is returned. The search assumes every
            // component in the container is sited.
            foreach(IComponent iComponent in context.Container.Components){

                if (iComponent.Site.Component is RadODataDataSource)
                {
                    var odataSource = iComponent.Site.Component as RadODataDataSource;
                    if (odataSource.ID == odataSourceID)
                        return odataSource;
                }
            }
            return null;
        }
    }
}
