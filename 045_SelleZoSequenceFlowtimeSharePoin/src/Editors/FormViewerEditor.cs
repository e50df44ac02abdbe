/*
 * Lets the user pick a FormViewer web part's form path with a virtual file selector user control.
 * SyncChanges loads the current path into InitialPath, and ApplyChanges saves SelectedPath back.
 */
using SelleZo.Sequence.Flowtime.Controls;
using SelleZo.Sequence.Flowtime.Controls.Design;


namespace SelleZo.Sequence.Flowtime.SharePoint.Editors
{
    public class FormViewerEditor : Editor
    {
        private FormViewerVirtualFileSelector selector;

        public override bool ApplyChanges()
        {
            var editor = this.WebPartToEdit as FormViewer;
            if (editor != null)
            {
                editor.FormVirtualPath = selector.SelectedPath;
                return true;
            }
            return false;
        }

        public override void SyncChanges()
        {
            var editor = this.WebPartToEdit as FormViewer;
            if (editor != null)
            {
                EnsureChildControls();
                selector.InitialPath = editor.FormVirtualPath;
            }
        }

        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            UpdatePanel.UpdateMode = System.Web.UI.UpdatePanelUpdateMode.Conditional;
            // With ChildrenAsTriggers off, the selector's own postbacks do not refresh the whole
            // editor panel.
            UpdatePanel.ChildrenAsTriggers = false;

            this.selector = Page.LoadControl(BaseWebPart<FlowtimeControl>.ControlTemplatesUrl + "/Design/FormViewerVirtualFileSelector.ascx") as FormViewerVirtualFileSelector;
            selector.ID = "VirtualFileSelector";

            // Passing false means no dotted line is drawn after the selector.
            CreateControlEditorPart(selector, @RsManager.GetString("FormPath"), null, false);
        }
    }
}
