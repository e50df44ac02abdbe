/*
 * Edits the recipient sets of a designer message. The sets live in view state as a list of
 * RecipientDefinition wrappers, and that list is rebound to a ListView on every prerender. Each
 * row's buttons open modal dialogs for recipients or conditions. A dialog's result comes back
 * through a client callback that fills the hidden field and clicks the refresh button, which
 * triggers a postback that deserializes the data into the matching set. Handlers call
 * SaveRecipientSetCollection before changing the list, so dropdown choices are not lost. SaveTo
 * writes the final sets to the message.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Expressions;
using SelleZo.Sequence.Messaging;
using SelleZo.Sequence.Obs;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Serialization.Json;
using SelleZo.Sequence.Web.UI;

namespace SelleZo.Sequence.Design.Web.UI.Messaging
{
    public class RecipientsList : MessageDesignerView
    {
        /// <summary>
        /// Every ShowModalDialogOptions built during row binding is tied to this panel.
        /// </summary>
        protected UpdatePanel recipicentListUpdatePanel;

        protected ListView recipientsList;
        protected LinkButton addDistributionButton;
        protected Button refreshRecipientsButton;
        /// <summary>
        /// Filled by the dialog callbacks with a string of the form "r,index,data" or
        /// "c,index,data", which OnRefreshRecipientsClick then parses.
        /// </summary>
        protected HtmlInputHidden returnValueHidden;

        protected IObsService ObsService
        {
            get
            {
                return WorkflowRuntime.Engine.GetService<IObsService>();
            }
        }

        /// <summary>
        /// Marked serializable because instances are kept in a list stored in ViewState.
        /// </summary>
        [Serializable]
        protected class RecipientDefinition
        {
            public RecipientDefinition() : this(new RecipientSet())
            {
            }

            /// <summary>
            /// The message type starts from the set's own MessageBehaviorType, and SaveTo copies
            /// MessageType back into the set.
            /// </summary>
            public RecipientDefinition(RecipientSet set) : this(set, set.MessageBehaviorType)
            {
            }

            public RecipientDefinition(RecipientSet set, Guid type)
            {
                RecipientSet = set;
                MessageType = type;
            }

            public RecipientSet RecipientSet { get; private set; }

            [DefaultValue("00000000-0000-0000-0000-000000000000")]
            public Guid MessageType { get; set; }
        }

        /// <summary>
        /// Every read runs EnsureRecipientSets first, so the list can be rebuilt or given a default
        /// row before it is returned.
        /// </summary>
        protected List<RecipientDefinition> RecipientSets
        {
            get
            {
                EnsureRecipientSets();
                return ViewState.Get<List<RecipientDefinition>>("recipientSets");
            }
        }

        /// <summary>
        /// The handlers are attached after the base has created the child controls, so row binding
        /// and row commands reach this class.
        /// </summary>
        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            recipientsList.ItemDataBound += OnRecipientsListItemDataBound;
            recipientsList.ItemCommand += OnRecipientsListItemCommand;
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // Initialized tells IsValid and SaveTo to trust the bound rows instead of
            // Message.Recipients.
            Initialized = true;

            this.RegisterControlOnClient(refreshRecipientsButton);

            this.RegisterControlOnClient(returnValueHidden);

            // Enabled is reset to true here because EnableControls and the row binding below may
            // each turn it off again, and the last one wins.
            addDistributionButton.Enabled = true;

            EnableControls(!MessageEditor.UseTemplate);

            // The list is rebound on every prerender so that changes made by earlier postback
            // handlers (add, remove, refresh) appear in the rows.
            recipientsList.DataSource = RecipientSets;
            recipientsList.DataBind();

        }

        protected void OnMessageBehaviorTypeChanged(object sender, EventArgs e)
        {
            // The row's DisplayIndex is used as the position in RecipientSets, which assumes the
            // rows are in the same order as the list.
            int index = (((DropDownList)sender).NamingContainer as ListViewDataItem).DisplayIndex;
            var ddl = (DropDownList)sender;
            var value = new Guid(ddl.SelectedValue);
            RecipientSets[index].MessageType = value;
        }

        protected void OnRefreshRecipientsClick(object sender, EventArgs e)
        {
            UpdateRecipientSetList(returnValueHidden.Value);
        }

        protected void OnRecipientsListItemCommand(object sender, ListViewCommandEventArgs e)
        {
            // Current dropdown choices are saved before any change, because the next rebind would
            // otherwise drop them.
            SaveRecipientSetCollection();

            if (e.CommandName == "Remove")
            {
                int index;

                // If the argument cannot be parsed, index stays 0, so the first set is removed.
                int.TryParse(e.CommandArgument.ToString(), out index);

                RecipientSets.RemoveAt(index);
            }
        }

        protected void OnRecipientsListItemDataBound(object sender, ListViewItemEventArgs e)
        {
            // This service resolves organization roles when building the display names for
            // recipients.
            var obs = WorkflowRuntime.Engine.GetService<IObsService3>();

            if (e.Item.ItemType == ListViewItemType.DataItem)
            {
                var dataItem = (ListViewDataItem)e.Item;
                var recipientsTextBox = e.Item.FindControl<TextBox>("recipientsTextBox");
                var conditionsTextBox = e.Item.FindControl<TextBox>("conditionsTextBox");
                var messageBehaviorTypesDropDown = e.Item.FindControl<DropDownList>("messageBehaviorTypesDropDown");
                var recipientsExpressionButton = e.Item.FindControl<Button>("recipientsExpressionButton");
                var conditionsExpressionButton = e.Item.FindControl<Button>("conditionsExpressionButton");
                var removeButton = e.Item.FindControl<ImageButton>("ibtnRemove");
                var recipientRowPanel = e.Item.FindControl<Panel>("recipientRow");

                FillMessageBehaviorTypes(messageBehaviorTypesDropDown);

                var rs = dataItem.DataItem as RecipientDefinition;

                var recipientSet = rs.RecipientSet;
                // RecipientDefinition does not override equality, so this finds the bound object
                // itself. The index is put into both wizard URLs and into the remove command
                // argument.
                int index = RecipientSets.LastIndexOf(rs);

                var condition = recipientSet.Condition as BusinessRuleExpression;

                if (condition != null)
                {
                    conditionsTextBox.Text = string.Join("; ", condition.BusinessRules.Select(t => t.Name).ToArray());
                }

                List<string> recipientNames = new List<string>();

                foreach (var r in recipientSet.Recipients)
                {
                    var obsRecipient = r as ObsRecipient;

                    var name = r.Name;

                    // A role suffix is added only for recipients that have both a role name and an
                    // escalation level set. For example, name "Sales", role title "Manager" and
                    // level Direct give "Sales - Manager " with a trailing space. Any other level
                    // also appends its enum name after a space.
                    if (obsRecipient != null && !string.IsNullOrEmpty(obsRecipient.OrganizationRoleName) && obsRecipient.EscalationLevel != EscalationLevel.NotSet)
                    {
                        var role = obs.GetOrganizationRoleByName(obsRecipient.OrganizationRoleName);

                        if (role != null)
                        {
                            name = String.Format("{0} - {1}{2} ", name, role.RoleTitle, obsRecipient.EscalationLevel != EscalationLevel.Direct ? " " + obsRecipient.EscalationLevel : ""); 
                        }
                    }

                    recipientNames.Add(name);
                }

                recipientsTextBox.Text = String.Join("; ", recipientNames.ToArray());

                recipientsTextBox.ToolTip = recipientsTextBox.Text;

                conditionsTextBox.ToolTip = conditionsTextBox.Text;

                messageBehaviorTypesDropDown.SelectedValue = rs.MessageType.ToString();

                var showModalDialogOptions = new ShowModalDialogOptions(recipicentListUpdatePanel);

                showModalDialogOptions.Object = recipientSet.Recipients;
                showModalDialogOptions.Width = Unit.Pixel(900);
                showModalDialogOptions.Height = Unit.Pixel(600);
                showModalDialogOptions.Url = String.Format("~/Web/UI/Messaging/RecipientsWizard.aspx?workflowId={0}&activityId={1}&index={2}", Activity.Workflow.Id, Activity.Id, index);

                // A value of -1 means the dialog was closed without a result. Any other args is
                // expected to be "index,data", and it is prefixed with 'r' so the postback knows
                // to replace the recipients.
                showModalDialogOptions.ClientCallback = @"
                        function(args)
                        {
                            if(args == -1) 
                                return; 
                            returnValueHidden.value = 'r,'+args; 
                            refreshRecipientsButton.click();  
                        }";

                recipientsExpressionButton.OnClientClick = ScriptManager.GetCurrent(Page).GetShowModalDialogReference(showModalDialogOptions);

                showModalDialogOptions = new ShowModalDialogOptions(recipicentListUpdatePanel);

                showModalDialogOptions.Object = recipientSet;
                showModalDialogOptions.Width = Unit.Pixel(800);
                showModalDialogOptions.Height = Unit.Pixel(600);
                showModalDialogOptions.Url = String.Format("~/Modules/Workflow/Wizard/ConditionWizard/MsgConditionWizard.aspx?workflowId={0}&activityId={1}&index={2}", Activity.Workflow.Id, Activity.Id, index);

                // Same flow as above, but the 'c' prefix sends the result to the condition branch
                // of UpdateRecipientSetList.
                showModalDialogOptions.ClientCallback = @"
                        function(args)
                        {
                            if(args == -1) 
                                return; 
                            returnValueHidden.value = 'c,'+args; 
                            refreshRecipientsButton.click();  
                        }";

                conditionsExpressionButton.OnClientClick = ScriptManager.GetCurrent(Page).GetShowModalDialogReference(showModalDialogOptions);

                removeButton.OnClientClick = "return confirm(\"Are you sure you would like to delete this row?\");";

                removeButton.CommandArgument = index.ToString();

                // The behavior type can be changed only for non-rollback messages that are Tasks.
                if (IsRollBackMessage || !(Message is Task))
                {
                    messageBehaviorTypesDropDown.Enabled = false;                    
                }

                // A row without recipients disables adding another set until that row is filled.
                if (recipientsTextBox.Text == string.Empty)
                {
                    addDistributionButton.Enabled = false;
                }

                // Every row except the first gets a top border to separate it from the row above.
                if (dataItem.DisplayIndex != 0)
                {
                    recipientRowPanel.Style.Add("border-top", "1px solid #a09f9b");
                }
            }
        }

        protected void OnAddDistributionClick(object sender, EventArgs e)
        {
            // Dropdown choices are saved first, so the rebind after adding the empty set keeps
            // them.
            SaveRecipientSetCollection();
            RecipientSets.Add(new RecipientDefinition());
        }

        private void FillMessageBehaviorTypes(DropDownList cmbMessageBehaviorTypes)
        {
            // A fresh dropdown is passed in for each bound row, so items are appended without
            // clearing.
            var messageBehaviorTypes = MessageBehaviorType.GetMessageBehaviorTypes(this);

            foreach (var messageBehaviorType in messageBehaviorTypes)
            {
                var item = new ListItem(messageBehaviorType.Name, messageBehaviorType.Id.ToString());               

                cmbMessageBehaviorTypes.Items.Add(item);
            }
        }

        private void EnableControls(bool enable)
        {
            recipientsList.Enabled = enable;

            addDistributionButton.Enabled = enable;
        }

        /// <summary>
        /// Builds or reuses the view-state list. A stored list is reused unless the template was
        /// switched on since it was stored. In that case the rollback template's recipients are
        /// loaded, or nothing if there is no rollback extension. With no stored list, the sets come
        /// from Message.Recipients. In every path the list ends up with at least one row.
        /// </summary>
        private void EnsureRecipientSets()
        {
            var usingTemplate = MessageEditor.UseTemplate;

            List<RecipientDefinition> recipientSets = new List<RecipientDefinition>();

            if (ViewState.Get<List<RecipientDefinition>>("recipientSets") != null)
            {
                // The list is reused when no template is in use now, or when one was already in
                // use the last time the list was stored.
                if (!usingTemplate || ViewState.Get<bool>("usingTemplate"))
                {
                    ViewState.Set<bool>("usingTemplate", usingTemplate);

                    recipientSets = ViewState.Get<List<RecipientDefinition>>("recipientSets");

                    if (recipientSets.Count == 0)
                    {
                        recipientSets.Add(new RecipientDefinition());
                    }
                    return;
                }

                var ext = Activity.Extensions.Find<SendMessageActivityRollbackExtension>();

                if (ext != null)
                {
                    recipientSets = ext.GetRollbackMessageTemplate().Recipients.Select(r => new RecipientDefinition(r)).ToList();
                }
            }
            else
            {
                recipientSets = Message.Recipients.Select(r => new RecipientDefinition(r)).ToList();
            }

            ViewState.Set<bool>("usingTemplate", usingTemplate);

            ViewState.Set<List<RecipientDefinition>>("recipientSets", recipientSets);

            // The empty default set gives the user a row to fill in. It is added to the list that
            // has just been stored.
            if (recipientSets.Count == 0)
            {
                recipientSets.Add(new RecipientDefinition());
            }
        }

        /// <summary>
        /// Copies each row's dropdown value into its definition. This runs only for non-rollback
        /// task activities, matching the rows where the dropdown can be edited.
        /// </summary>
        private void SaveRecipientSetCollection()
        {
            if (!IsRollBackMessage && Activity is TaskActivity)
            {
                foreach (ListViewItem item in recipientsList.Items)
                {
                    var messageBehaviorTypesDropDown = item.FindControl<DropDownList>("messageBehaviorTypesDropDown");
                    var value = new Guid(messageBehaviorTypesDropDown.SelectedValue);
                    RecipientSets[((ListViewDataItem)item).DisplayIndex].MessageType = value;
                }
            }
        }

        /// <summary>
        /// Example: "r,2,&lt;base64&gt;" splits into "r", "2" and the data, and replaces the
        /// recipients of set 2. The limit of 3 keeps the data part whole. A non-numeric index or
        /// empty data leaves everything unchanged.
        /// </summary>
        private void UpdateRecipientSetList(string eventArgument)
        {
            SaveRecipientSetCollection();

            // Format: r|c,index,data
            string[] parameters = eventArgument.Split(new[] { ',' }, 3);
            int index;
            if (int.TryParse(parameters[1], out index))
            {
                byte[] data = Convert.FromBase64String(parameters[2]);
                if (data.Length > 0)
                {
                    var recipientSet = RecipientSets[index].RecipientSet;

                    switch (parameters[0])
                    {
                        case "r": // Recipients
                            // Recipients are cleared before deserializing, so a null result leaves
                            // the set empty. A null condition, in contrast, keeps the old one.
                            recipientSet.Recipients.Clear();
                            var recipients = DeserializeObjectCollection<RecipientCollection>(data);
                            if (recipients != null)
                            {
                                foreach (var r in recipients)
                                {
                                    recipientSet.Recipients.Add(r);
                                }
                            }
                            break;
                        case "c": // Condition
                            var condition = DeserializeObject<SqExpression>(data);
                            if (condition != null)
                            {
                                recipientSet.Condition = condition;
                            }
                            break;
                        default:
                            break;
                    }
                }
            }
        }

        public override bool IsValid(out string errorMessage)
        {
            string error = string.Empty;
            bool isValid = true;

            // A message that uses a template needs no recipients of its own.
            if (!MessageEditor.UseTemplate)
            {
                // Because && binds tighter than ||, Message.Recipients is checked before the first
                // prerender, and afterwards an empty list or any row whose recipient text is empty
                // fails.
                if (!Initialized && Message.Recipients.Count == 0 ||
                     Initialized && (recipientsList.Items.Count == 0 || recipientsList.Items.Any(i => i.FindControl<TextBox>("recipientsTextBox").Text == string.Empty)))
                {
                    error = "-The message recipient is required.\n";
                    isValid = false;
                }
            }
            errorMessage = error;

            return isValid;
        }

        /// <summary>
        /// Writes the sets to the element's message only after the control has rendered once. The
        /// exception is a rollback message that used a template but no longer does, which gets the
        /// template's recipients copied in.
        /// </summary>
        public override void SaveTo(Activity workflowElement)
        {
            if (Initialized)
            {
                // Rollback messages that still use a template keep their recipients as they are.
                if (IsRollBackMessage && MessageEditor.UseTemplate)
                {
                    return;
                }

                var message = GetMessage(workflowElement);

                SaveRecipientSetCollection();

                // Sets are rebuilt from scratch, so removed rows disappear from the message.
                message.Recipients.Clear();

                foreach (var recipientSetWrapper in RecipientSets)
                {
                    var recipientSet = recipientSetWrapper.RecipientSet;

                    // A condition whose text is empty is stored as no condition at all.
                    if (recipientSet.Condition != null && recipientSet.Condition.ToString() == string.Empty)
                    {
                        recipientSet.Condition = null;
                    }

                    message.Recipients.Add(recipientSet);

                    recipientSet.MessageBehaviorType = recipientSetWrapper.MessageType;

                }

                // When the editor has a queue, popups are always turned off.
                if (MessageEditor.HasQueue)
                {
                    message.Popup = false;
                }
            }
            else if (IsRollBackMessage && ((RollbackMessage)Message).UseTemplate && !MessageEditor.UseTemplate)
            {
                var templateMessage = Activity.Extensions.Find<SendMessageActivityRollbackExtension>().GetRollbackMessageTemplate();

                var message = GetMessage(workflowElement);

                message.Recipients.Clear();

                foreach (var recipientSet in templateMessage.Recipients)
                {
                    message.Recipients.Add(recipientSet);
                }
            }
        }
    }
}
