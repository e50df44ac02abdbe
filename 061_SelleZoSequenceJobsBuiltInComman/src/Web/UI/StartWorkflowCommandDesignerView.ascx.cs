/*
 * Edits a job definition whose command starts a workflow. The user picks a workflow space from a
 * combo box that loads spaces page by page on demand. The first load preselects the space already
 * stored on the command, a server validator rejects selections that are not an existing space, and
 * SaveTo writes the chosen space id back to the command.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Rad.Web.UI;
using SelleZo.Sequence.Client.Web.UI;
using SelleZo.Sequence.Forms.Web.UI.Controls;
using SelleZo.Sequence.Jobs.Design.Web;
using SelleZo.Sequence.Jobs.Design.Web.UI;
using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence.Jobs.BuiltInCommands.Design.Web.UI
{
    public class StartWorkflowCommandDesignerView : JobDefinitionDesignerView
    {
        /// <summary>
        /// Kept in ViewState so it survives postbacks; OnLoad uses it to fill the combo box from
        /// the stored command only once, so the user's later choices are not overwritten.
        /// </summary>
        private bool Initialized
        {
            get
            {
                return ViewState.Get("Initialized", false);
            }
            set
            {
                ViewState.Set("Initialized", value);
            }
        }

        /// <summary>
        /// Creates the command when the definition has none. If the selected value does not parse
        /// as a Guid, the existing WorkflowSpaceId is left unchanged.
        /// </summary>
        protected override void SaveTo(Jobs.JobDefinition definition)
        {
            if (definition.Command == null)
            {
                definition.Command = new StartWorkflowCommand();
            }

            var command = definition.Command as StartWorkflowCommand;
            Guid workflowSpaceId;
            if (Guid.TryParse(WorkflowSpacesComboBox.SelectedValue, out workflowSpaceId))
            {
                command.WorkflowSpaceId = workflowSpaceId;
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (!Initialized)
            {
                JobDefinition definition = Definition;
                if (definition != null)
                {
                    StartWorkflowCommand command = definition.Command as StartWorkflowCommand;
                    if (command != null)
                    {
                        IWorkflowDefinitionService workflowDefinitionService = GetService<IWorkflowDefinitionService>();
                        WorkflowSpace workflowSpace;
                        // Guid.Empty means no space has been chosen yet; an id the service cannot
                        // find leaves the combo box empty.
                        if (command.WorkflowSpaceId != Guid.Empty && workflowDefinitionService.TryGetWorkflowSpace(command.WorkflowSpaceId, out workflowSpace))
                        {
                            WorkflowSpacesComboBox.Text = workflowSpace.Alias;
                            // The "N" format (32 hex digits, no hyphens) is what SaveTo and the
                            // validator later parse back with Guid.TryParse.
                            WorkflowSpacesComboBox.SelectedValue = command.WorkflowSpaceId.ToString("N");
                        }
                    }
                }

                Initialized = true;
            }
        }

        /// <summary>
        /// Serves the combo box's on-demand loading. NumberOfItems is how many items the client
        /// already holds, so it is used as the skip offset.
        /// </summary>
        protected void WorkflowSpacesComboBox_ItemsRequested(object sender, RadComboBoxItemsRequestedEventArgs e)
        {
            int requestedItemCount = e.NumberOfItems;
            var workflowDefinitionService = GetService<IWorkflowDefinitionService>();
            // Zero means a fresh request, such as new filter text, so stale items are dropped
            // first.
            if (e.NumberOfItems == 0)
            {
                WorkflowSpacesComboBox.Items.Clear();
            }

            var workflowSpaces = workflowDefinitionService.WorkflowSpaces.OrderBy(ws => ws.Alias);
            // With ItemsPerRequest 10 and NumberOfItems 20, the matching spaces ranked 21 to 30 by
            // alias are returned; non-empty text keeps only aliases containing it, ignoring case.
            var filteredWorkflowSpaces = string.IsNullOrEmpty(e.Text) ?
                workflowSpaces.Skip(requestedItemCount).Take(WorkflowSpacesComboBox.ItemsPerRequest) :
                workflowSpaces.Where(ws => ws.Alias.IndexOf(e.Text, StringComparison.InvariantCultureIgnoreCase) > -1)
                    .Skip(requestedItemCount).Take(WorkflowSpacesComboBox.ItemsPerRequest);

            // A short page means no further matches remain; for example, 4 results with a page
            // size of 10 stop further requests.
            if (filteredWorkflowSpaces.Count() < WorkflowSpacesComboBox.ItemsPerRequest)
            {
                e.EndOfItems = true;
            }

            WorkflowSpacesComboBox.DataSource = filteredWorkflowSpaces;
            WorkflowSpacesComboBox.DataBind();
        }

        #region Component layout and Designer Data

        protected CustomValidator WorkflowSpacesCustomValidator;

        protected ComboBox WorkflowSpacesComboBox;

        #endregion

        /// <summary>
        /// Valid only when the selection is a Guid naming a space the service can find; an empty or
        /// unparsable selection fails.
        /// </summary>
        protected void WorkflowSpacesCustomValidator_ServerValidate(object source, ServerValidateEventArgs args)
        {
            // Default validator value.
            args.IsValid = true;
            Guid workflowSpaceId;
            if (Guid.TryParse(WorkflowSpacesComboBox.SelectedValue, out workflowSpaceId))
            {
                WorkflowSpace workflowSpace;
                if (!GetService<IWorkflowDefinitionService>().TryGetWorkflowSpace(workflowSpaceId, out workflowSpace))
                {
                    args.IsValid = false;
                }
            }
            else
            {
                args.IsValid = false;
            }
        }
    }
}
