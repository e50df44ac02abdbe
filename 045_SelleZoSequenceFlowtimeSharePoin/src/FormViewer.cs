/*
 * Shows a form, identified by a virtual path stored in shared personalization, through a
 * FormViewerControl. The path is copied onto the control twice: once when child controls are
 * created and again at pre-render, so the control holds the current value at both stages.
 */
using System;
using System.ComponentModel;
using System.Web.UI.WebControls.WebParts;
using System.Collections.Generic;
using SelleZo.Sequence.Controls;
using SelleZo.Sequence.Flowtime.Controls;
using SelleZo.Sequence.Flowtime.SharePoint.Editors;

namespace SelleZo.Sequence.Flowtime.SharePoint
{
    [ToolboxItemAttribute(false)]
    public class FormViewer : BaseWebPart<FormViewerControl>
    {
        private string formVirtualPath;

        [WebBrowsable(false)]
        [Personalizable(PersonalizationScope.Shared)]
        public string FormVirtualPath
        {
            get { return this.formVirtualPath; }
            set { this.formVirtualPath = value; }
        }
 

        public override FormViewerControl GetControl()
        {
            return this.Page.LoadControl(ControlTemplatesUrl + "FormViewerControl.ascx") as FormViewerControl;
        }

        protected override List<EditorPart> GetEditors()
        {
            return new List<EditorPart>()
            {
                new FormViewerEditor()
            };
        }

        /// <summary>
        /// Setting the path here gives the control its form early in the lifecycle. The inequality
        /// check skips the assignment when the control already holds the same path.
        /// </summary>
        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            if (Control != null && Control.FormVirtualPath != this.FormVirtualPath)
                Control.FormVirtualPath = this.FormVirtualPath;
        }

        /// <summary>
        /// Repeats the assignment in case FormVirtualPath changed after CreateChildControls ran in
        /// the same request, for example when an editor applied new values.
        /// </summary>
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            if (Control != null && Control.FormVirtualPath != this.FormVirtualPath)
                Control.FormVirtualPath = this.FormVirtualPath;
            
            
        }
    }
}
