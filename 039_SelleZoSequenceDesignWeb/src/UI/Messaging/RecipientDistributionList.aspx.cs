/*
 * Lets a message designer edit a message's recipients as a list of distribution lists, with one
 * RecipientGrid per RecipientDefinition inside a ListView. The list lives in view state under
 * recipientSets. EnsureRecipientSets builds it lazily from the message, or from the rollback
 * template after the editor switches into template mode. Each grid gets its display index in
 * OnItemCreated and fetches its definition through OnRecipientGridNeedDataSource, so list order
 * and ListView item order must stay aligned. IsValid checks that every set has recipients. SaveTo
 * writes the sets back into the activity's message in list order.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Xml.Linq;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Activities.SendMessage;
using SelleZo.Sequence.Activities.SendMessage.Design;
using SelleZo.Sequence.Design.Utils;
using SelleZo.Sequence.Design.Web.UI.Messaging.Editors;
using SelleZo.Sequence.Messaging;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Design.Extensions;
using SelleZo.Sequence.GlobalDefinitions;
using SelleZo.Sequence.Expressions;
using SelleZo.Sequence.Web.Expressions;
using SelleZo.Sequence.Web.Security;
using SelleZo.Sequence.Utilities.Extensions;

namespace SelleZo.Sequence.Design.Web.UI.Messaging
{
    /// <summary>
    /// Serializable so a list of these can be kept in the page's view state between postbacks;
    /// SaveTo copies MessageBehaviorType onto the wrapped set.
    /// </summary>
    [Serializable]
    public class RecipientDefinition
    {
        /// <summary>
        /// The parameterless form starts from a new RecipientSet, and the one-argument form takes
        /// the behavior type from the set, so the editable value starts equal to the stored one.
        /// </summary>
        public RecipientDefinition() : this(new RecipientSet()) { }
        public RecipientDefinition(RecipientSet set) : this(set, set.MessageBehaviorType) { }
        public RecipientDefinition(RecipientSet set, Guid type)
        {
            this.RecipientSet = set;
            this.MessageBehaviorType = type;
        }

        public RecipientSet RecipientSet { get; private set; }
        [DefaultValue("00000000-0000-0000-0000-000000000000")]
        public Guid MessageBehaviorType { get; set; }
    }

    /// <summary>
    /// Carries a grid's ListView display index to the page, which answers by setting DataSource to
    /// the matching entry of RecipientSets.
    /// </summary>
    public class RecipientGridNeedDataSourceEventArgs : EventArgs
    {
        public RecipientGridNeedDataSourceEventArgs(int index)
        {
            Index = index;
        }

        public int Index { get; private set; }
        public RecipientDefinition DataSource { get; set; }
    }

    public class RecipientControls
    {
        public RecipientControls(RecipientEditor recipientEditor, RoleEditor roleEditor, HierarchyEditor hierarchyEditor)
        {
            this.RecipientEditor = recipientEditor;
            this.RoleEditor = roleEditor;
            this.HierarchyEditor = hierarchyEditor;
        }

        public RecipientEditor RecipientEditor { get; private set; }
        public RoleEditor RoleEditor { get; private set; }
        public HierarchyEditor HierarchyEditor { get; private set; }
    }

    public partial class RecipientDistributionList : MessageDesignerView
    {
        /// <summary>
        /// Every read runs EnsureRecipientSets first, so callers see a list that matches the
        /// current template mode.
        /// </summary>
        protected List<RecipientDefinition> RecipientSets
        {
            get
            {
                this.EnsureRecipientSets();

                return this.ViewState.Get<List<RecipientDefinition>>("recipientSets");
            }
        }

        /// <summary>
        /// The stored list is reused when it exists and either the editor is stand-alone or the
        /// stored usingTemplate flag is true. When a list exists but the editor has just switched
        /// into template mode (UseTemplate true, stored flag false), the list is replaced by the
        /// rollback template's recipients, or left empty without a rollback extension. When nothing
        /// is stored, the list is built from Message.Recipients.
        /// </summary>
        private void EnsureRecipientSets()
        {
            var useTemplate = this.MessageEditor.UseTemplate;

            List<RecipientDefinition> recipientSets = new List<RecipientDefinition>();

            if (this.ViewState.Get<List<RecipientDefinition>>("recipientSets") != null)
            {
                // If the recipients are already loaded - we have two cases:                
                if (!useTemplate || this.ViewState.Get<bool>("usingTemplate"))
                {
                    // 1) Either the distribution types are the same (template vs. stand-alone)
                    ViewState.Set<bool>("usingTemplate", useTemplate);
                    // Note: There is no need to check the type of this item (new or loaded):
                    recipientSets = this.ViewState.Get<List<RecipientDefinition>>("recipientSets");

                    // Keeps one empty definition so the ListView still renders an editable grid
                    // when there are no distribution lists.
                    if (recipientSets.Count == 0)
                    {
                        recipientSets.Add(new RecipientDefinition()); //empty recipient set. 
                    }

                    return;
                }
                else
                {
                    // 2) Or the distribution types have changed (template vs. stand-alone)
                    var rollbackExtension = this.Activity.Extensions.Find<SendMessageActivityRollbackExtension>();
                    // Without a rollback extension recipientSets stays empty.
                    if (rollbackExtension != null)
                    {
                        recipientSets = rollbackExtension.GetRollbackMessageTemplate().Recipients.Select(r => new RecipientDefinition(r)).ToList();
                    }
                }
            }
            else // No Recipients loaded -> new empty list of recipients definition:
            { 
                recipientSets = Message.Recipients.Select(r => new RecipientDefinition(r)).ToList();
            }

            // 2) is only triggered when recipients has never been loaded 
            // or after toggling the distribution type (i.e, using template or not):
            ViewState.Set<bool>("usingTemplate", useTemplate);
            // Storing the mode flag with the list sends the next access down the reuse branch
            // until the mode changes again.
            ViewState.Set<List<RecipientDefinition>>("recipientSets", recipientSets);
            if (recipientSets.Count == 0)
            {
                recipientSets.Add(new RecipientDefinition()); //empty recipient set. 
            }

            return;
        }

        /// <summary>
        /// The grid is bound only on the first render, before Initialized is set; later changes
        /// rebind explicitly in the add and delete handlers. Editing is disabled whenever the
        /// editor uses a template.
        /// </summary>
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            if (!Initialized)
            {
                RecipientGridControls.DataSource = this.RecipientSets;
                RecipientGridControls.DataBind();
            }
            Initialized = true;
            EnableControls(!this.MessageEditor.UseTemplate);
        }

        private void EnableControls(bool enable)
        {
            this.RecipientGridControls.Enabled = enable;
            this.AddDistributionListPanel.Enabled = enable;
        }

        /// <summary>
        /// The display index stored on each grid is what IsValid and OnRecipientGridNeedDataSource
        /// use to find its entry in RecipientSets.
        /// </summary>
        protected void OnItemCreated(object sender, ListViewItemEventArgs e)
        {
            if (e.Item.ItemType == ListViewItemType.DataItem)
            {
                var recipientGrid = e.Item.FindControl<RecipientGrid>("RecipientGridControl");

                recipientGrid.ListViewDisplayIndex = e.Item.DisplayIndex;
            }
        }

        /// <summary>
        /// Binds each item's nested grid right after its ListView item is bound.
        /// </summary>
        protected void OnItemDataBound(object sender, ListViewItemEventArgs e)
        {
            if (e.Item.ItemType == ListViewItemType.DataItem)
            {
                var recipientGrid = e.Item.FindControl<RecipientGrid>("RecipientGridControl");

                recipientGrid.DataBind();
            }
        }

        /// <summary>
        /// An index past the end of RecipientSets throws ArgumentOutOfRangeException.
        /// </summary>
        protected void OnRecipientGridNeedDataSource(object sender, RecipientGridNeedDataSourceEventArgs e)
        {
            RecipientDefinition recipientSet = RecipientSets[e.Index];
            e.DataSource = recipientSet;
        }

        /// <summary>
        /// Adds an empty distribution list only when the page validates, then rebinds so a grid
        /// appears for it. The new last grid is registered under the client key
        /// scrollIntoViewControl.
        /// </summary>
        protected void AddDistributionListButton_Click(object sender, EventArgs e)
        {
            if (this.Page.IsValid)
            {
                this.RecipientSets.Add(new RecipientDefinition());
                RecipientGridControls.DataSource = this.RecipientSets;
                RecipientGridControls.DataBind();
                ScriptManager.GetCurrent(this.Page).RegisterControlOnClient("scrollIntoViewControl", RecipientGridControls.Items.Last().FindControl<RecipientGrid>("RecipientGridControl"));
            }
        }

        /// <summary>
        /// Every set whose Condition renders as an empty string first gets a null Condition, the
        /// same normalization SaveTo applies. The set is then removed and the list rebound, so
        /// later items shift down: deleting item 1 of 3 makes the old item 2 display index 1.
        /// </summary>
        protected void OnItemDeleting(object sender, ListViewDeleteEventArgs e)
        {
            for (int i = 0; i < RecipientSets.Count; i++)
            {
                var recipients = this.RecipientSets[i].RecipientSet;

                if (recipients.Condition != null && recipients.Condition.ToString() == string.Empty)
                {
                    recipients.Condition = null;
                }
            }

            RecipientSets.RemoveAt(e.ItemIndex);
            RecipientGridControls.DataSource = this.RecipientSets;
            RecipientGridControls.DataBind();
            RecipientGridControlsUpdatePanel.Update();
        }

        /// <summary>
        /// Only stand-alone messages are checked. Before the first render, the stored message needs
        /// at least one recipient set. After it, the grid needs items, and each item's definition
        /// must hold at least one recipient. For example, two grids where the second set is empty
        /// fail with one recipient-required message.
        /// </summary>
        public override bool IsValid(out string errorMessage)
        {
            var validationMessage = string.Empty;
            var result = true;

            if (!this.MessageEditor.UseTemplate)//Only use validation when toggle buttons are turned off
            {

                if (!Initialized) //Initialization comes after IsValid()
                {
                    if (this.Message.Recipients.Count == 0)
                    {
                        validationMessage = "-The message recipient is required.\n";
                        result = false;
                    }
                }
                else
                {
                    if (RecipientGridControls.Items.Count == 0
                        || RecipientGridControls.Items.Any(i => RecipientSets[i.FindControl<RecipientGrid>("RecipientGridControl").ListViewDisplayIndex].RecipientSet.Recipients.Count == 0))
                    {
                        validationMessage = "-The message recipient is required.\n";
                        result = false;
                    }
                }
            }
            errorMessage = validationMessage;
            return result;
        }

        /// <summary>
        /// Saves the data to the specified activity.
        /// </summary>
        /// <param name="workflowElement">The activity to save.</param>
        public override void SaveTo(Activity workflowElement)
        {
            base.SaveTo(workflowElement);

            if (Initialized) //If initialized, we are saving for the first time in this session, otherwise we are toggling.
            {
                // A rollback message in template mode keeps its recipients untouched here.
                if (this.IsRollBackMessage && this.MessageEditor.UseTemplate)
                {
                    return;
                }

                var message = this.GetMessage(workflowElement);

                // The recipient list is rebuilt in RecipientSets order, so deleted lists drop out
                // and added ones are appended.
                message.Recipients.Clear();

                // 1. recipient sets persisting
                for (int i = 0; i < RecipientSets.Count; i++)
                {
                    var recipientSet = RecipientSets[i].RecipientSet;

                    message.Recipients.Add(recipientSet);

                    // Rollback messages keep each set's own behavior type; otherwise the edited
                    // value is copied onto the set.
                    if (!this.IsRollBackMessage)
                    {
                        recipientSet.MessageBehaviorType = RecipientSets[i].MessageBehaviorType;
                    }

                    if (recipientSet.Condition != null && recipientSet.Condition.ToString() == string.Empty)
                    {
                        recipientSet.Condition = null;
                    }

                    // The same index i is used for ListView items, which relies on one item per
                    // definition in the same order.
                    RecipientGridControls.Items[i].FindControl<RecipientGrid>("RecipientGridControl").ResetDataSource();
                }
                // A message with a queue is always saved with Popup false.
                if (this.MessageEditor.HasQueue)
                {
                    message.Popup = false; // always move to queue if possible - can never popup
                }
            }
            else // Initialized == false
            {
                // Before the first render, the only write happens when a rollback message stored
                // as template-based is now edited stand-alone; its recipients are then replaced
                // with the rollback template's.
                if (IsRollBackMessage && ((RollbackMessage)Message).UseTemplate && !this.MessageEditor.UseTemplate)
                {
                    //template will not be saved, use real message instead
                    var rollbackMessageTemplate = Activity.Extensions.Find<SendMessageActivityRollbackExtension>().GetRollbackMessageTemplate();

                    var message = this.GetMessage(workflowElement);

                    message.Recipients.Clear();

                    foreach (var recipientSet in rollbackMessageTemplate.Recipients)
                    {
                        message.Recipients.Add(recipientSet);
                    }
                }
            }
        }
    }
}
