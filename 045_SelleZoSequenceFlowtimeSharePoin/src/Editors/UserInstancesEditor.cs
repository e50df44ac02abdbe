/*
 * Edits a UserInstances web part, adding to the instances editor base a drop-down that chooses
 * whose workflow instances are listed. Each enum choice is stored in the list as its byte value in
 * text, and ViewType converts between that text and the enum in both directions. SyncChanges and
 * ApplyChanges chain to the base before copying ViewType, and columns come through the
 * UserInstancesService GetColumns address.
 */
namespace SelleZo.Sequence.Flowtime.SharePoint.Editors
{
    using SelleZo.Sequence.Flowtime.Controls;
    using SelleZo.Sequence.Views;
    using System.Web.UI.WebControls;

    public class UserInstancesEditor : InstancesEditor<UserInstancesGridControl>
    {
        private DropDownList workflowInstancesViewTypeDropDownList;

        #region Properties

        /// <summary>
        /// The getter parses the selected text back into the enum. The setter formats through byte,
        /// matching how CreateChildControls wrote the item values, so a value round-trips to the
        /// same entry.
        /// </summary>
        protected WorkflowInstancesViewType ViewType
        {
            get
            {
                EnsureChildControls();

                WorkflowInstancesViewType viewType;

                Utility.EnumTryParse<WorkflowInstancesViewType>(workflowInstancesViewTypeDropDownList.SelectedValue, out viewType);

                return viewType;
            }

            set
            {
                EnsureChildControls();

                workflowInstancesViewTypeDropDownList.SelectedValue = ((byte)(value)).ToString();
            }
        }

        protected override string Service
        {
            get
            {
                return ServicePath + "UserInstancesService.svc/GetColumns";
            }
        }

        #endregion

        protected override void CreateChildControls()
        {
            base.CreateChildControls();            

            CreateDropDownListEditorPart(
                "workflowInstancesViewTypeDropDownList",
                RsManager.GetString("ViewType"),
                true,
                out workflowInstancesViewTypeDropDownList);

            // Each of the three entries, Creator, Owner and Both, is valued by its member's byte
            // number as text. The ViewType setter accepts only these three members, because any
            // other value has no matching item.
            workflowInstancesViewTypeDropDownList.Items.Add(new ListItem(RsManager.GetString("Creator"), ((byte)WorkflowInstancesViewType.Creator).ToString()));
            workflowInstancesViewTypeDropDownList.Items.Add(new ListItem(RsManager.GetString("Owner"), ((byte)WorkflowInstancesViewType.Owner).ToString()));
            workflowInstancesViewTypeDropDownList.Items.Add(new ListItem(RsManager.GetString("Both"), ((byte)WorkflowInstancesViewType.Both).ToString()));
        }

        public override bool ApplyChanges()
        {
            // The web part is written only when the base accepts its own changes and WebPartToEdit
            // is a UserInstances; otherwise the method returns false.
            if (base.ApplyChanges())
            {
                UserInstances userWorkflowInstances = WebPartToEdit as UserInstances;

                if (userWorkflowInstances != null)
                {
                    userWorkflowInstances.ViewType = ViewType;

                    return true;
                }
            }

            return false;
        }

        public override void SyncChanges()
        {
            base.SyncChanges();

            UserInstances workflowInstances = WebPartToEdit as UserInstances;

            if (workflowInstances != null)
            {
                ViewType = workflowInstances.ViewType;
            }
        }
    }
}
