/*
 * Adds an open or closed item type choice to the filterable grid editor for InstancesWebPart web
 * parts. The drop-down stores each WorkflowInstanceViewStatus value as its integer in text form.
 */
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Flowtime.Controls;
using SelleZo.Sequence.Views;

namespace SelleZo.Sequence.Flowtime.SharePoint.Editors
{
    public abstract class InstancesEditor<T> : FilterableGridEditor<T> where T : InstancesGridControl
    {
        private DropDownList itemTypeDropDownList;

        protected WorkflowInstanceViewStatus WorkflowInstanceViewStatus
        {
            get
            {
                EnsureChildControls();
                WorkflowInstanceViewStatus workflowInstanceViewStatus;
                // Each item's value is the enum's integer as text, and that text is handed to
                // EnumTryParse.
                Utility.EnumTryParse(itemTypeDropDownList.SelectedValue, out workflowInstanceViewStatus);
                return workflowInstanceViewStatus;
            }
            set
            {
                EnsureChildControls();
                // Only Open and Close have items. Any other status makes the DropDownList setter
                // throw.
                itemTypeDropDownList.SelectedValue = ((int)value).ToString();
            }
        }

        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            // ItemType
            CreateDropDownListEditorPart("itemTypeDropDownList", @RsManager.GetString("ItemType"), true, out itemTypeDropDownList);
            itemTypeDropDownList.EnableViewState = true;

            // Open Documents
            itemTypeDropDownList.Items.Add(new ListItem(@RsManager.GetString("OpenProcesses"), ((int)WorkflowInstanceViewStatus.Open).ToString()));

            // Closed Documents
            itemTypeDropDownList.Items.Add(new ListItem(@RsManager.GetString("ClosedProcesses"), ((int)WorkflowInstanceViewStatus.Close).ToString()));
        }

        public override bool ApplyChanges()
        {
            // The status is saved only when the base editor accepted the web part as a
            // FilterableGridWebPart<T> and the web part is also an InstancesWebPart<T>.
            if (base.ApplyChanges())
            {
                var webPartEditor = this.WebPartToEdit as InstancesWebPart<T>;

                if (webPartEditor != null)
                {
                    webPartEditor.WorkflowViewStatus = WorkflowInstanceViewStatus;

                    return true;
                }
            }

            return false;
        }

        public override void SyncChanges()
        {
            base.SyncChanges();

            var webPartEditor = this.WebPartToEdit as InstancesWebPart<T>;

            if (webPartEditor != null)
            {
                WorkflowInstanceViewStatus = webPartEditor.WorkflowViewStatus;
            }
        }
    }
}
