/*
 * Lets a designer pick the container of a HotOperationSolution from a drop-down list. On the first
 * pre-render, an empty list is filled from GetAvailableContainers and the solution's current
 * container is selected. If that container is not among those available, it is added wrapped in
 * question marks and a warning label is shown. SaveTo writes the selection back, skipping blank
 * and question-mark-wrapped values so the stored container stays unchanged.
 */
using SelleZo.Sequence.Design.Containers;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Design.Workspaces;
using SelleZo.Sequence.HotOperations.SolutionManagement;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Web.Menu;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI.WebControls;

namespace SelleZo.Sequence.HotOperations.Design.Web.UI.Solutions
{
    public partial class ContainerEditor : SolutionDesignerViewBase<HotOperationSolution>
    {
        protected DropDownList ContainersDropDownList;
        protected Label ContainersDropDownMissingLabel;

        protected IWorkflowEngine Engine
        {
            get
            {
                return WorkflowRuntime.Engine;
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            // Binding runs once and only into an empty list, so a list that already holds items
            // keeps its selection.
            if (!Initialized)
            {
                if (ContainersDropDownList.Items.Count == 0)
                {
                    var availableContainers = GetAvailableContainers();
                    BindAvailableContainers(availableContainers);
                }

                Initialized = true;
            }
        }

        public override void SaveTo(HotOperationSolution component)
        {
            if (!string.IsNullOrWhiteSpace(ContainersDropDownList.SelectedValue))
            {
                // A value both starting and ending with "?" is the placeholder for a missing
                // container, e.g. "?Orders?", so it is not saved and component.Container keeps its
                // old value.
                if (!ContainersDropDownList.SelectedValue.StartsWith("?") || !ContainersDropDownList.SelectedValue.EndsWith("?"))
                {
                    component.Container = ContainersDropDownList.SelectedValue;
                }
            }
        }

        protected void OnContainersDropDownListSelectedIndexChanged(object sender, EventArgs e)
        {
            // Any new selection clears the missing-container warning.
            ContainersDropDownMissingLabel.Visible = false;
        }

        private void BindAvailableContainers(List<string> containers)
        {
            ContainersDropDownList.DataSource = containers;
            ContainersDropDownList.DataBind();

            if (!string.IsNullOrWhiteSpace(this.Component.Container))
            {
                if (!containers.Contains(this.Component.Container))
                {
                    // If Container is "Orders" and it is not available, the item "?Orders?" is
                    // added, selected and flagged by the label.
                    var missingContainerValue = "?" + this.Component.Container + "?";
                    ContainersDropDownList.Items.Add(missingContainerValue);

                    ContainersDropDownList.TrySetSelectedValue(missingContainerValue);
                    ContainersDropDownMissingLabel.Visible = true;
                }
                else
                {
                    // Direct assignment is used because the value is known to be in the list.
                    ContainersDropDownList.SelectedValue = this.Component.Container;
                }
            }
            else
            {
                // With no current container, a blank first item is selected, which SaveTo ignores.
                ContainersDropDownList.Items.Insert(0, new ListItem(string.Empty, string.Empty));
                ContainersDropDownList.SelectedIndex = 0;
            }
        }
    }
}
