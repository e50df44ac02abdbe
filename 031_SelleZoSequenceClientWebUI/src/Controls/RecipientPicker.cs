/*
 * Builds a web panel in which a user picks recipients (users, departments or organization roles)
 * from paged, searchable lists and copies them into a selected list. The list definitions come
 * from a workflow or activity instance resolved from the query string; the Extension and Type
 * query values lead from it to a Message whose RecipientPicker holds the lists. On the first
 * request, OnPreRender seeds the selected list, either through a client script that reads JSON
 * from a control in the parent window or from server-assigned Recipients, then fills the list
 * combo and binds the first page. Later postbacks from the combo, the filter box and list
 * transfers rebind the available list, with the page number kept in view state. Reading Recipients
 * turns the selected items back into Recipient objects using each item's "type" attribute.
 */
using System;
using System.Text;
using System.Linq;
using System.IO;
using System.Xml.Serialization;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Collections;
using System.Collections.Generic;
using System.Resources;

using SelleZo;
using SelleZo.Sequence;
using SelleZo.Sequence.Forms;
using SelleZo.Sequence.Web;
using SelleZo.Sequence.Web.Security;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Obs;
using SelleZo.Sequence.MetaData;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Messaging;
using SelleZo.Sequence.Expressions;
using SelleZo.Sequence.Globalization;
using SelleZo.Rad.Web.UI;

namespace SelleZo.Sequence.Client.Web.UI.Controls
{
    /// <summary>
    /// Child controls are built in CreateChildControls, and their event handlers drive all later
    /// rebinding of the available list.
    /// </summary>
    public class RecipientPicker : Panel, INamingContainer
    {
        /// <summary>
        /// Page size passed to the list search, and also the number of bound rows that counts as a
        /// full page when deciding whether to add the "..." paging item.
        /// </summary>
        private static readonly int rowsPerPage = 15;
        /// <summary>
        /// Codes written to each item's "type" attribute; the Recipients getter and the client load
        /// script read the same codes back to know which recipient kind an item holds.
        /// </summary>
        private static readonly IDictionary<RecipientPickerListType, string> recipientTypeMapping = new Dictionary<RecipientPickerListType, string>
        {
            { RecipientPickerListType.User, "0" },
            { RecipientPickerListType.Department, "1" },
            { RecipientPickerListType.OrganizationRole, "2" },
        };
        /// <summary>
        /// Set from the search context's TotalCount on each refresh and read in
        /// OnAvailableRecipientsDataBound; it is a plain field, so it only holds a value within the
        /// request that did the refresh.
        /// </summary>
        private int totalRows = 0;
        /// <summary>
        /// Incremented once per item in OnAvailableRecipientsItemDataBound and compared with
        /// rowsPerPage to tell whether the bound page was full.
        /// </summary>
        private int rowsBoundToAvailableList = 0;
        private RadComboBox filterCombo;
        private TextBox filterTextBox;
        private RadListBox availableRecipients;
        private RadListBox selectedRecipients;
        private UpdatePanel selectionUpdatePanel;
        private UpdatePanel filterUpdatePanel;
        private RadToolTipManager toolTipManager;
        /// <summary>
        /// Per-request cache for ResolvedComponent; a null result is not cached, so resolution is
        /// retried on each access in that case.
        /// </summary>
        private object resolvedComponent;
        /// <summary>
        /// Holds only what the Recipients setter stored; OnPreRender binds it on the first request,
        /// and only when no source control id is set.
        /// </summary>
        private IList<Recipient> recipients;

        /// <summary>
        /// Zero-based page of the current list, kept in view state so it survives postbacks; filter
        /// and combo changes reset it to 0 and transferring the "..." item adds 1.
        /// </summary>
        private int CurrentPageNumber
        {
            get { return this.ViewState.Get("CurrentPageNumber", 0); }
            set { this.ViewState.Set("CurrentPageNumber", value); }
        }

        /// <summary>
        /// When present, names the frame of the parent window that holds the source control read by
        /// the client load script.
        /// </summary>
        private string ParentWindowName
        {
            get
            {
                return Context.Request.QueryString["parentWindowName"];
            }
        }

        /// <summary>
        /// The component is resolved from the query string against the workflow engine on first
        /// access and then reused.
        /// </summary>
        private object ResolvedComponent
        {
            get
            {
                if (resolvedComponent == null)
                {
                    IComponentResolutionService IComponentResolutionService = ComponentResolutionService.GetComponentResolutionService(Context.Request.QueryString);

                    resolvedComponent = IComponentResolutionService.GetComponent(WorkflowRuntime.Engine, null);
                }
                return resolvedComponent;
            }
        }

        /// <summary>
        /// Recomputed on every access, including each use of CurrentRecipientPickerList. A
        /// non-empty Type is a property path evaluated with DataBinder.Eval against the owner (the
        /// workflow or activity, or the named extension when Extension is set). A non-null Message
        /// result supplies the picker; otherwise a workflow falls back to its social feature
        /// question and an activity to its IMessageActivity message. Any other case returns null.
        /// </summary>
        private RecipientPickerDefinition RecipientPickerDefinition
        {
            get
            {
                if (ResolvedComponent != null)
                {
                    string extension = Page.Request.QueryString["Extension"];
                    string type = Page.Request.QueryString["Type"];

                    object owner = null;

                    if (ResolvedComponent is WorkflowInstance)
                    {
                        owner = ((WorkflowInstance)ResolvedComponent).Workflow;

                        if (!string.IsNullOrEmpty(extension))
                        {
                            owner = ((WorkflowInstance)ResolvedComponent).Workflow.Extensions.Find(extension);
                        }
                        if (!string.IsNullOrEmpty(type))
                        {
                            // The value found at the Type path is cast to Message; a null value
                            // falls through to the fallback below.
                            Message message = (Message)DataBinder.Eval(owner, type);
                            if (message != null)
                            {
                                return message.RecipientPicker;
                            }
                        }

                        // Fallback used when no Type path was given or it led to no message.
                        SocialFeatures.WorkflowSocialFeatureExtension sfed = ((WorkflowInstance)ResolvedComponent).Workflow.Extensions.Find<SocialFeatures.WorkflowSocialFeatureExtension>();
                        return sfed.Question.RecipientPicker;
                    }
                    else if (ResolvedComponent is ActivityInstance)
                    {
                        owner = ((ActivityInstance)ResolvedComponent).Activity;

                        if (!string.IsNullOrEmpty(extension))
                        {
                            owner = ((ActivityInstance)ResolvedComponent).Activity.Extensions.Find(extension);
                        }
                        if (!string.IsNullOrEmpty(type))
                        {
                            Message message = (Message)DataBinder.Eval(owner, type);
                            if (message != null)
                            {
                                return message.RecipientPicker;
                            }
                        }

                        // Activities that are not message activities leave the getter to return
                        // null.
                        IMessageActivity messageActivity = ((ActivityInstance)ResolvedComponent).Activity as IMessageActivity;
                        if (messageActivity != null)
                        {
                            return messageActivity.Message.RecipientPicker;
                        }
                    }
                }

                return null;
            }
        }

        /// <summary>
        /// The combo index matches the list index, because PopulateFilterCombo adds one item per
        /// list in order. This needs a non-null definition and a valid combo selection.
        /// </summary>
        private RecipientPickerList CurrentRecipientPickerList
        {
            get
            {
                return RecipientPickerDefinition.RecipientPickerLists[this.filterCombo.SelectedIndex];
            }
        }

        /// <summary>
        /// Gets or sets the recipients.
        /// </summary>
        /// <value>The recipients.</value>
        public IList<Recipient> Recipients
        {
            // Builds a new list on each read from the items currently in the selected list box.
            // For example, an item with Value "42" and type "1" becomes a DepartmentRecipient with
            // OrgId 42 and the item text as Name. Items with any other or missing type are
            // skipped, and a Value that is not an integer makes int.Parse throw.
            get
            {
                var ret = new List<Recipient>();
                foreach (RadListBoxItem item in this.selectedRecipients.Items)
                {
                    Recipient recipient = null;
                    if (item.Attributes["type"] == "0")
                    {
                        recipient = new UserRecipient();
                        ((UserRecipient)recipient).UserId = int.Parse(item.Value);
                        // The name is the item text as shown, which for an item with an email
                        // includes the " (email)" suffix added when it was bound.
                        recipient.Name = item.Text;
                    }
                    else if (item.Attributes["type"] == "1")
                    {
                        recipient = new DepartmentRecipient();
                        ((DepartmentRecipient)recipient).OrgId = int.Parse(item.Value);
                        recipient.Name = item.Text;
                    }
                    else if (item.Attributes["type"] == "2")
                    {
                        recipient = new ObsRoleRecipient();
                        var orgRoleId = int.Parse(item.Value);
                        // Role recipients are stored by role name, so the id is looked up through
                        // the OBS service; if no role is found the name stays unset, but the
                        // recipient is still added.
                        OrganizationRole orgRole = WorkflowRuntime.Engine.GetService<IObsService>().GetOrganizationRoleById(orgRoleId);
                        if (orgRole != null)
                        {
                            ((ObsRoleRecipient)recipient).RecipientOrganizationRoleName = orgRole.RoleName;
                        }
                        recipient.Name = item.Text;
                    }

                    if (recipient != null)
                    {
                        ret.Add(recipient);
                    }
                }

                return ret;
            }
            set
            {
                // Only stored here; it reaches the list box in OnPreRender on a non-postback
                // request.
                recipients = value;
            }
        }

        /// <summary>
        /// Client id of an element in the parent window whose value holds the JSON recipient list;
        /// when empty, OnPreRender falls back to the recipientCtl query value.
        /// </summary>
        public string RecipientsSourceControlId { get; set; }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // Makes sure the child controls and their handlers exist before the postback change
            // and transfer events are raised and before OnPreRender uses them.
            this.EnsureChildControls();

        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // Seeding and first binding happen once; on postbacks the list boxes and the combo
            // keep their items through their own state.
            if (!this.Page.IsPostBack)
            {

                if (string.IsNullOrEmpty(this.RecipientsSourceControlId))
                {
                    string recipientSrcCtl = Page.Request.QueryString["recipientCtl"];
                    if (!string.IsNullOrEmpty(recipientSrcCtl))
                    {
                        this.RecipientsSourceControlId = recipientSrcCtl;
                    }
                }

                if (!string.IsNullOrEmpty(this.RecipientsSourceControlId))
                {
                    // The selected list fills itself on the client from the parent window's source
                    // control instead of from server data.
                    selectedRecipients.OnClientLoad = "loadRecipients";
                    StringBuilder loadRecipList = new StringBuilder();
                    // The generated function skips async postbacks, reads the source control's
                    // value, parses it as JSON and walks its List from the last entry to the
                    // first. Each entry's name, id and type become an item added inside
                    // trackChanges and commitChanges. It relies on the selectedListView and
                    // recipientSourceCtlName globals written by RegisterClientControls.
                    loadRecipList.Append("function loadRecipients(sender, args) {\r\n" +
                        "                            if (!Sys.WebForms.PageRequestManager.getInstance().get_isInAsyncPostBack()) {\r\n" +
                        "                                var lb = $find(selectedListView);");

                    if (!string.IsNullOrEmpty(this.ParentWindowName))
                    {
                        // The window name is JavaScript-encoded because it is placed inside a
                        // quoted script string.
                        loadRecipList.AppendFormat("var v = window.parent.frames['{0}'].document.getElementById(recipientSourceCtlName).value;",
                            AntiXss.JavaScriptEncode(this.ParentWindowName, false));
                    }
                    else
                    {
                        loadRecipList.Append("var v = window.parent.document.getElementById(recipientSourceCtlName).value;");
                    }
                    loadRecipList.Append("if (v && v != '') {\r\n" +
                        "                                    var val = jQuery.parseJSON(v);\r\n" +
                        "                                    if (val) {\r\n" +
                        "                                        var list = val.List;\r\n" +
                        "                                        for (var i = list.length - 1; i >= 0; i--) {\r\n" +
                        "                                            var item = new SelleZo.Rad.Web.UI.RadListBoxItem();\r\n" +
                        "                                            item.set_text(list[i].name);\r\n" +
                        "                                            item.set_value(list[i].id);\r\n" +
                        "                                            item.get_attributes().setAttribute('type', list[i].type);\r\n" +
                        "                                            lb.trackChanges();\r\n" +
                        "                                            lb.get_items().add(item);\r\n" +
                        "                                            lb.commitChanges();\r\n" +
                        "                                        }\r\n" +
                        "                                    }\r\n" +
                        "                                }\r\n" +
                        "                            }\r\n" +
                        "                        }");
                    // Registered under the key "loadRecipients", so the block is emitted once per
                    // page type.
                    this.Page.ClientScript.RegisterClientScriptBlock(this.Page.GetType(), "loadRecipients", loadRecipList.ToString(), true);

                }
                else if (this.recipients != null)
                {
                    // Binds by index, then overwrites each item's Value and type from the typed
                    // recipient. For example, a DepartmentRecipient with OrgId 7 gets Value "7"
                    // and type "1". The loop stops at the shorter of the two counts.
                    this.selectedRecipients.DataValueField = "Id";
                    this.selectedRecipients.DataTextField = "Name";
                    this.selectedRecipients.DataSource = this.recipients;
                    this.selectedRecipients.DataBind();
                    for (int i = 0; i < this.selectedRecipients.Items.Count && i < this.recipients.Count; i++)
                    {
                        Recipient boundRecipient = this.recipients[i];
                        RadListBoxItem boundItem = this.selectedRecipients.Items[i];
                        if (boundRecipient is UserRecipient)
                        {
                            boundItem.Attributes["type"] = recipientTypeMapping[RecipientPickerListType.User];
                            boundItem.Value = ((UserRecipient)boundRecipient).UserId.ToString();
                        }
                        else if (boundRecipient is DepartmentRecipient)
                        {
                            boundItem.Attributes["type"] = recipientTypeMapping[RecipientPickerListType.Department];
                            boundItem.Value = ((DepartmentRecipient)boundRecipient).OrgId.ToString();
                        }
                        else if (boundRecipient is ObsRoleRecipient)
                        {
                            boundItem.Attributes["type"] = recipientTypeMapping[RecipientPickerListType.OrganizationRole];
                            boundItem.Value = ((ObsRoleRecipient)boundRecipient).GetRecipientOrganizationRoleId().ToString();
                        }
                    }
                }

                // Order matters: the combo must be filled, which sets SelectedIndex to 0, before
                // the refresh reads CurrentRecipientPickerList.
                RegisterClientControls();
                this.PopulateFilterCombo();
                this.RefreshAvailableRecipients();
            }
        }

        /// <summary>
        /// Builds two update panels: one for the list combo and the filter box, and one for the two
        /// list boxes and the tooltip manager.
        /// </summary>
        protected override void CreateChildControls()
        {
            this.CssClass = "sqRecipientPicker";

            // Create the selection update panel
            selectionUpdatePanel = new UpdatePanel();
            // The selection panel re-renders on every async postback, while the filter panel
            // re-renders only when Update is called explicitly, as in
            // OnFilterComboSelectedIndexChanged.
            selectionUpdatePanel.UpdateMode = UpdatePanelUpdateMode.Always;
            selectionUpdatePanel.ID = "SelectionUdpatePanel";
            selectionUpdatePanel.ChildrenAsTriggers = true;

            // Create the filter update panel
            this.filterUpdatePanel = new UpdatePanel();
            this.filterUpdatePanel.UpdateMode = UpdatePanelUpdateMode.Conditional;
            this.filterUpdatePanel.ChildrenAsTriggers = false;
            this.filterUpdatePanel.ID = "FilterUpdatePanel";

            // filterCombo
            filterCombo = new RadComboBox();
            filterCombo.Skin = "Metro";
            filterCombo.Attributes["style"] = "display:block;";
            filterCombo.Width = 295;
            filterCombo.ID = "roleCombo";
            filterCombo.CssClass = "category-combo";
            // With AutoPostBack set, choosing another list posts back and rebinds the available
            // list from page 0.
            filterCombo.SelectedIndexChanged += new RadComboBoxSelectedIndexChangedEventHandler(this.OnFilterComboSelectedIndexChanged);
            filterCombo.AutoPostBack = true;
            filterUpdatePanel.ContentTemplateContainer.Controls.Add(filterCombo);

            Table table = new Table();
            table.Style.Add("border-spacing", "0px");
            table.Style.Add("padding", "0px");
            table.Style.Add("margin-top", "5px");
            table.Attributes.Add("cellPadding", "0px");
            filterUpdatePanel.ContentTemplateContainer.Controls.Add(table);

            TableRow rowFilter = new TableRow();
            table.Rows.Add(rowFilter);
            TableCell cellFilter = new TableCell();
            rowFilter.Cells.Add(cellFilter);

            // filterTextBox
            filterTextBox = new TextBox();
            filterTextBox.Height = 25;
            filterTextBox.TextMode = TextBoxMode.SingleLine;
            filterTextBox.CssClass = "filter-textbox";
            filterTextBox.ID = "FilterTextBox";
            filterTextBox.TextChanged += new EventHandler(this.OnTextFilterTextChanged);
            filterTextBox.AutoPostBack = true;
            // Key presses go through the debounced OnValueChanged, and mouse-up catches the box
            // being cleared by mouse; both functions come from RegisterClientControls.
            filterTextBox.Attributes["onkeyup"] = "OnValueChanged();";
            filterTextBox.Attributes["onmouseup"] = "OnFilterTextBoxMouseUp(this);";
            cellFilter.Controls.Add(filterTextBox);

            TableCell cell1 = new TableCell();
            rowFilter.Cells.Add(cell1);
            var recipientDiv = new HtmlGenericControl("div");
            recipientDiv.Attributes["class"] = "recipients-container";

            // availableRecipients
            availableRecipients = new RadListBox();
            availableRecipients.ID = "AvailableRecipients";
            availableRecipients.Width = 400;
            availableRecipients.ButtonSettings.AreaWidth = 105;
            availableRecipients.Height = 320;
            availableRecipients.ButtonSettings.VerticalAlign = ListBoxVerticalAlign.Middle;
            availableRecipients.ButtonSettings.AreaHeight = 230;
            availableRecipients.ButtonSettings.ShowTransferAll = false;
            availableRecipients.ButtonSettings.HorizontalAlign = ListBoxHorizontalAlign.Center;
            // In right-to-left layouts the buttons sit on the left, so the two transfer captions
            // are swapped.
            availableRecipients.Localization.ToRight = GlobalizationInfo.Current.IsRightToLeft ? AspGlobalResourceProvider.Instance.GetResourceString("RemovedRecipients") : AspGlobalResourceProvider.Instance.GetResourceString("AddRecipientsWindowsTitle");
            availableRecipients.Localization.ToLeft = GlobalizationInfo.Current.IsRightToLeft ? AspGlobalResourceProvider.Instance.GetResourceString("AddRecipientsWindowsTitle") : AspGlobalResourceProvider.Instance.GetResourceString("RemovedRecipients");
            availableRecipients.DataTextField = "Name";
            availableRecipients.DataValueField = "Id";
            // Transfers post back, so OnAvailableRecipientsTransferring and
            // availableRecipients_Transferred run on the server.
            availableRecipients.AutoPostBackOnTransfer = true;
            if (GlobalizationInfo.Current.IsRightToLeft)
            {
                availableRecipients.ButtonSettings.Position = ListBoxButtonPosition.Left;
            }
            availableRecipients.DataBound += new EventHandler(this.OnAvailableRecipientsDataBound);
            availableRecipients.ItemDataBound += new RadListBoxItemEventHandler(this.OnAvailableRecipientsItemDataBound);
            availableRecipients.Transferring += new RadListBoxTransferringEventHandler(this.OnAvailableRecipientsTransferring);
            availableRecipients.Transferred += new RadListBoxTransferredEventHandler(this.availableRecipients_Transferred);

            // selectedRecipients
            selectedRecipients = new RadListBox();
            selectedRecipients.Height = 320;
            selectedRecipients.Width = 292;
            selectedRecipients.ID = "SelectedRecipients";
            // Transfer properties
            availableRecipients.AllowTransfer = true;
            // Copy mode leaves the item in the available list while a copy goes to the selected
            // list.
            availableRecipients.TransferMode = ListBoxTransferMode.Copy;
            availableRecipients.TransferToID = selectedRecipients.ID;

            // Remove functionlity
            availableRecipients.AllowDelete = false;

            availableRecipients.AllowTransferOnDoubleClick = true;
            selectedRecipients.AllowTransferOnDoubleClick = true;


            this.toolTipManager = new RadToolTipManager();
            this.toolTipManager.ID = "toolTipManager";
            this.toolTipManager.Width = new Unit(250);
            this.toolTipManager.Height = new Unit(100);

            recipientDiv.Controls.Add(availableRecipients);
            recipientDiv.Controls.Add(selectedRecipients);
            recipientDiv.Controls.Add(toolTipManager);

            // Add controls to the selection update panel
            this.selectionUpdatePanel.ContentTemplateContainer.Controls.Add(recipientDiv);
            this.Controls.Add(filterUpdatePanel);
            this.Controls.Add(selectionUpdatePanel);
        }

        /// <summary>
        /// A new search text starts again from the first page of results.
        /// </summary>
        private void OnTextFilterTextChanged(object sender, EventArgs e)
        {
            this.CurrentPageNumber = 0;
            this.RefreshAvailableRecipients();
        }

        /// <summary>
        /// Appends the email to the visible text and keeps it as a tooltip, then counts the row for
        /// the full-page check in OnAvailableRecipientsDataBound.
        /// </summary>
        private void OnAvailableRecipientsItemDataBound(object sender, RadListBoxItemEventArgs e)
        {
            RecipientPickerListItem listRecipient = (RecipientPickerListItem)e.Item.DataItem;

            if (!string.IsNullOrEmpty(listRecipient.Email))
            {
                e.Item.Text = string.Format("{0} ({1})", e.Item.Text, listRecipient.Email);
                e.Item.ToolTip = listRecipient.Email;
            }

            this.rowsBoundToAvailableList += 1;
        }

        /// <summary>
        /// Adds the "..." item with value "-99" when the current page start is below the total and
        /// a full page was bound. For example, with 40 total rows on page 0, 0 &lt; 40 and 15 rows
        /// are bound, so the item is added; on page 2, 30 &lt; 40 but only 10 rows are bound, so it
        /// is not.
        /// </summary>
        private void OnAvailableRecipientsDataBound(object sender, EventArgs e)
        {
            if ((this.CurrentPageNumber * rowsPerPage < this.totalRows) && this.rowsBoundToAvailableList == rowsPerPage)
            {
                this.availableRecipients.Items.Add(new RadListBoxItem("...", "-99"));
            }
        }


        private void OnFilterComboSelectedIndexChanged(object sender, RadComboBoxSelectedIndexChangedEventArgs e)
        {
            // Searching is enabled only for lists that support it. The filter panel must be
            // updated explicitly, because its mode is conditional and its children are not
            // triggers.
            bool supportsSearching = this.CurrentRecipientPickerList.SupportsSearching;
            this.filterTextBox.Enabled = supportsSearching;
            this.filterUpdatePanel.Update();

            this.CurrentPageNumber = 0;
            if (!supportsSearching)
            {
                // Clearing the box keeps an old search text from being sent to a list that cannot
                // search.
                this.filterTextBox.Text = null;
            }

            this.RefreshAvailableRecipients();
        }

        private void OnAvailableRecipientsTransferring(object sender, RadListBoxTransferringEventArgs e)
        {
            // Only the first transferred item is checked. Moving "..." is cancelled and instead
            // loads the next page into the available list.
            if (e.Items[0].Value == "-99")
            {
                e.Cancel = true;
                this.CurrentPageNumber += 1;
                this.RefreshAvailableRecipients();
                return;
            }
            foreach (RadListBoxItem item in e.Items)
            {
                // Items are stamped with the current list's recipient kind so the Recipients
                // getter can rebuild them.
                item.Attributes["type"] = recipientTypeMapping[this.CurrentRecipientPickerList.RecipientType];
            }
        }

        void availableRecipients_Transferred(object sender, RadListBoxTransferredEventArgs e)
        {
            if (e.DestinationListBox == this.selectedRecipients)
            {
                foreach (RadListBoxItem item in e.Items)
                {
                    var value = item.Value;
                    // The copy in the selected list is found by value and given the source item's
                    // tooltip, which holds the email when one was bound.
                    this.selectedRecipients.FindItemByValue(value).ToolTip = item.ToolTip;
                }
            }
        }

        private void RefreshAvailableRecipients()
        {
            // An empty filter is sent as a null Search, so an empty string is never passed to
            // GetRecipients.
            var context = new RecipientPickerListSearchContext
            {
                Expression = RuntimeExpression.Create(ResolvedComponent),
                Page = this.CurrentPageNumber,
                Rows = rowsPerPage,
                Search = String.IsNullOrEmpty(filterTextBox.Text) ? null : filterTextBox.Text,
                Provider = WorkflowRuntime.Engine,
            };

            this.availableRecipients.DataSource = this.CurrentRecipientPickerList.GetRecipients(context);
            // GetRecipients fills TotalCount on the context. totalRows must be set before
            // DataBind, because the DataBound handler reads it.
            this.totalRows = context.TotalCount;
            this.availableRecipients.DataBind();
        }

        private void PopulateFilterCombo()
        {

            // Resource manager used to translate list names when the definition uses defaults.
            ResourceManager sequenceSystemResource = WorkflowRuntime.Engine.GetService<IResourceManagerProvider>().GetResourceManager("Sequence", "Sequence");

            RecipientPickerDefinition recipientPickerDefinition = this.RecipientPickerDefinition;
            if (recipientPickerDefinition != null)
            {
                for (int j = 0; j < recipientPickerDefinition.RecipientPickerLists.Count; j++)
                {
                    // With UseDefault, each list name with spaces removed is the resource key; for
                    // example, "Sales Team" is looked up as "SalesTeam". Otherwise the name is
                    // shown as is. Each item's value is its list index as a string.
                    if (recipientPickerDefinition.UseDefault)
                    {
                        // Managing default Resource file values with translations
                        this.filterCombo.Items.Add(new RadComboBoxItem(
                                        sequenceSystemResource.GetString(recipientPickerDefinition.RecipientPickerLists[j].Name.Replace(" " ,string.Empty) ), j.ToString())
                                    );
                    }
                    else
                    {
                        // Managing custom values
                        this.filterCombo.Items.Add(new RadComboBoxItem(recipientPickerDefinition.RecipientPickerLists[j].Name, j.ToString()));
                    }
                }

                // The picker opens on its first list.
                this.filterCombo.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Emits client globals holding the client ids of the combo and both lists, the source
        /// control name when set, and the shared filterTimeout, plus the filter box handlers.
        /// </summary>
        private void RegisterClientControls()
        {
            StringBuilder script = new StringBuilder();

            script.AppendFormat("var filterCombo = '{0}';\n", filterCombo.ClientID);
            script.AppendFormat("var availableListView ='{0}';\n", availableRecipients.ClientID);
            script.AppendFormat("var selectedListView = '{0}';\n", selectedRecipients.ClientID);
            script.Append("var filterTimeout;\n");

            if (!string.IsNullOrEmpty(this.RecipientsSourceControlId))
            {
                // The id is JavaScript-encoded because it is placed inside a quoted script string.
                script.AppendFormat("var recipientSourceCtlName = '{0}';\n", AntiXss.JavaScriptEncode(this.RecipientsSourceControlId, false));
            }

            ScriptManager.RegisterStartupScript(this, this.GetType(), "clientControls", script.ToString(), true);

            StringBuilder filterScript = new StringBuilder();

            filterScript.Append("function OnValueChanged() { " +
                            "if(filterTimeout) { " +
                            "clearTimeout(filterTimeout); " +
                            "filterTimeout = null; " +
                            "}");
            // Each key press cancels any pending timer and schedules a postback from the filter
            // box 500 ms later, so typing quickly produces one refresh.
            filterScript.AppendFormat("filterTimeout = setTimeout(function() {{ {0}; clearTimeout(filterTimeout); }}, 500); }}",
                Page.ClientScript.GetPostBackEventReference(filterTextBox, "filterUser"));
            // Records the value on mouse-up and, if it was not empty, checks 1 ms later; if the
            // box has become empty it posts back so the unfiltered list is shown.
            filterScript.Append("function OnFilterTextBoxMouseUp(t) {" +
                            "var oldValue = t.value;");
            filterScript.Append("if (oldValue == '') return;");
            filterScript.AppendFormat("setTimeout(function() {{ var newValue = t.value; " +
                            "if(newValue == '')  " +
                            "{{ {0}; }} }}, 1); }}",
                Page.ClientScript.GetPostBackEventReference(filterTextBox, "filterUser"));

            // Registered as a startup script under the key "filterText", so the functions exist
            // when the filter box events fire.
            this.Page.ClientScript.RegisterStartupScript(this.GetType(), "filterText", filterScript.ToString(), true);

        }

    }

}
