/*
 * Shows a form-loader control at design time as the user control found at its VirtualPath, and
 * adds user-control actions and a path editor. The path drives all three: the design-time HTML,
 * the extra action lists and, when it is a valid user-control path, the editor attached to
 * VirtualPath. If no HTML can be produced, the standard placeholder is shown instead.
 */
namespace SelleZo.Sequence.Forms.Web.UI.Design
{
    using System;
    using System.Collections;
    using System.ComponentModel;
    using System.ComponentModel.Design;
    using System.Web.UI;
    using System.Web.UI.Design;
    using System.Web.UI.Design.WebControls;
    using System.Web.UI.WebControls;
    using System.Xml.Schema;
    using Microsoft.Win32;
    using System.Drawing.Design;
    using SelleZo.Sequence.Forms.Design;
    using System.Web.Hosting;
    using System.Security.Permissions;
    using System.Security.Policy;

    public class FormLoaderControlDesigner : ControlDesigner
    {
        public FormLoaderControlDesigner()
        {
        }

        public override DesignerActionListCollection ActionLists
        {
            get
            {
                DesignerActionListCollection actionLists = new DesignerActionListCollection();
                // Base lists are added first, so the user-control lists from the helper follow
                // them in the collection.
                actionLists.AddRange(base.ActionLists);
                UserControlDesignerEx.GetActionLists(this, FormLoaderControl.VirtualPath, actionLists);
                return actionLists;
            }
        }

        private FormLoaderControl FormLoaderControl
        {
            get
            {
                return (FormLoaderControl)Component;
            }
        }

        public override string GetDesignTimeHtml()
        {
            FormLoaderControl loader = FormLoaderControl;
            string vPath = loader.VirtualPath;
            if (!string.IsNullOrEmpty(vPath))
            {
                // A path without the extension gets it appended, e.g. "~/Forms/Order" becomes
                // "~/Forms/Order.ascx". Only the local copy changes; the control's own VirtualPath
                // stays as it was.
                if (!vPath.EndsWith(".ascx"))
                {
                    vPath += ".ascx";
                }

                string htmlResult = UserControlDesignerEx.GetDesignTimeHtml(loader, vPath);

                if (!string.IsNullOrEmpty(htmlResult))
                {
                    return htmlResult;
                }
            }

            return CreatePlaceHolderDesignTimeHtml();
        }

        protected override void PreFilterProperties(IDictionary properties)
        {
            base.PreFilterProperties(properties);

            if (UserControlDesignerEx.IsValidUserControlVirtualPath(this.FormLoaderControl.VirtualPath))
            {
                PropertyDescriptor descriptor = (PropertyDescriptor)properties["VirtualPath"];

                // Replaces the descriptor with a copy that carries an editor attribute naming the
                // type in Rs.VirtualPathWebUITypeEditor, with IWebUITypeEditor as the editor base
                // type.
                properties["VirtualPath"] = TypeDescriptor.CreateProperty(descriptor.ComponentType, descriptor, new Attribute[] { new EditorAttribute(Rs.VirtualPathWebUITypeEditor, typeof(SelleZo.Sequence.ComponentModel.IWebUITypeEditor)) });
            }
        }
    }
}
