/*
 * Renders a dialog panel in which the user checks recipients in a tree and sends the choice back
 * to the window that opened it. The tree is built once, on the first request, by walking the
 * model's hierarchy recursively in CreateTreeNode. On submit, GetCheckedRecipients walks the
 * checked nodes and collapses fully checked groups into one entry, and the resulting list is
 * serialized into a closeTreeWindow script call. Query-string values tie the dialog to its opener:
 * which control supplies recipients, which frame, which hidden field and text box receive the
 * result, and whether client validation is added. DataContext must be set before child controls
 * are created.
 */
using SelleZo.Rad.Web.UI;
using SelleZo.Sequence.Client.Messaging;
using SelleZo.Sequence.Client.Models;
using SelleZo.Sequence.Client.Resources;
using SelleZo.Sequence.Client.Views;
using SelleZo.Sequence.Client.ViewModels;
using SelleZo.Sequence.Client.Web.UI.Controls;
using SelleZo.Sequence.Client.Web.UI;
using SelleZo.Sequence.Globalization;
using SelleZo.Sequence.Messaging;
using SelleZo.Sequence.Web.Utility;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.Script.Serialization;
using System.Web.UI;
using System.Web.UI.WebControls;
using MessageRecipientsTreeViewModel = SelleZo.Sequence.Client.ViewModels.MessageRecipientsTreeViewModel;

namespace SelleZo.Sequence.Client.Web.UI.Views
{
    /// <summary>
    /// A <c>Panel</c> control that displays the message recipients as a checkable tree.
    /// </summary>
    [AspNetHostingPermission(System.Security.Permissions.SecurityAction.Demand, Level = AspNetHostingPermissionLevel.Minimal)]
    public class MessageRecipientsTreeView : Panel, IMessageRecipientsTreeUIView, INamingContainer, IWebDialogWindow
    {
        /// <summary>
        /// Holds the model for this view.
        /// </summary>
        private ViewModels.MessageRecipientsTreeViewModel model;

        /// <summary>
        /// Holds the <c>TreeView</c> control that displays the recipients.
        /// </summary>
        private RadTreeView recipientsTree;

        private Panel recipientsTreeContainer;

        /// <summary>
        /// Holds the submit button that returns the checked recipients.
        /// </summary>
        private Button submitButton;

        /// <summary>
        /// Holds the cancel button that closes the current view.
        /// </summary>
        private Button cancelButton;

        private IList<Recipient> selectedRecipients;

        /// <summary>
        /// Gets or sets the data context for this view.
        /// </summary>
        /// <value>The data context.</value>
        public object DataContext
        {
            get
            {
                return model;
            }
            set
            {
                // A value that is not a MessageRecipientsTreeViewModel leaves the model null, and
                // CreateChildControls then fails when it reads the button texts.
                model = value as ViewModels.MessageRecipientsTreeViewModel;
            }
        }

        public IList<Recipient> SelectedRecipients
        {
            get
            {
                return selectedRecipients;
            }
            set
            {
                selectedRecipients = value;
            }
        }

        /// <summary>
        /// Gets the base URL for the node type icons.
        /// </summary>
        /// <value>The node icons URL.</value>
        public string ImageBaseUrl
        {
            get
            {
                return PathUtil.SharedResourcesVirtualPath + "Themes/default/WorkflowExplorer/Tree/Images/"; ;
            }
        }

        private string ParentWindowName
        {
            get
            {
                // Null when the query string has no parentWindowName; OnPreRender then reads the
                // source control from the direct parent document instead of a named frame.
                return Context.Request.QueryString["parentWindowName"];
            }
        }

        private bool CanSelectAllRecipients
        {
            get
            {
                // Defaults to true when canSelectAll is absent or empty; a present value that does
                // not parse as a boolean gives false, because TryParse sets its out argument to
                // false on failure.
                bool result = true;
                string strResult = HttpContext.Current.Request.QueryString["canSelectAll"];

                if (!string.IsNullOrEmpty(strResult))
                {
                    bool.TryParse(strResult, out result);
                    return result;
                }
                return result;
            }
        }

        protected override void CreateChildControls()
        {
            base.CreateChildControls();
            // Render later replaces this class list with weView or weView weViewRtl, so
            // weRecipientTree does not reach the written markup.
            CssClass = "weView weRecipientTree";

            this.recipientsTreeContainer = new Panel();
            recipientsTreeContainer.CssClass = "weRecipientsTreeContainer";
            Controls.Add(this.recipientsTreeContainer);

            recipientsTree = new RadTreeView();
            // Checkboxes give each node a Checked state that is read back on submit; the client
            // handler names are plain strings, resolved in the browser against the page's scripts.
            recipientsTree.CheckBoxes = true;
            recipientsTree.ID = "RecipientsTree";
            // Nodes are filled in the tree's own PreRender, not here, so the tree is populated
            // after the page's load and event handling.
            recipientsTree.PreRender += new EventHandler(OnRecipientsTreePreRender);
            recipientsTree.OnClientNodeChecked = "rtNodeChecked";
            recipientsTree.OnClientLoad = "onClientTreeLoad";
            recipientsTreeContainer.Controls.Add(recipientsTree);

            Panel viewPanel = new Panel();
            viewPanel.CssClass = "weViewPanel";
            Controls.Add(viewPanel);

            submitButton = new Button();
            submitButton.ID = "SubmitButton";
            // Texts come from the model, so DataContext must already hold the view model when
            // child controls are created.
            submitButton.Text = this.model.SubmitButtonText;
            submitButton.ToolTip = this.model.SubmitButtonTooltip;
            submitButton.CausesValidation = true;
            submitButton.Click += new EventHandler(OnSubmitButtonClick);
            submitButton.CssClass = "weViewButton primary";
            viewPanel.Controls.Add(submitButton);

            cancelButton = new Button();
            cancelButton.ID = "CancelButton";
            cancelButton.Text = this.model.CancelButtonText;
            cancelButton.ToolTip = this.model.CancelButtonTooltip;
            // Closes the dialog in the browser and returns false, so the cancel button never posts
            // back.
            cancelButton.OnClientClick = "CloseRadWindow(); return false;";
            cancelButton.CssClass = "weViewButton cancel";
            viewPanel.Controls.Add(cancelButton);

            // Validation is added after the submit button exists, because SetupValidation assigns
            // the button's validation group.
            if (!CanSelectAllRecipients)
            {
                SetupValidation();
            }

        }

        protected override void OnLoad(EventArgs e)
        {
            // The tree and buttons name client functions by string, so these two embedded script
            // resources are registered for the page before the base load runs.
            Page.ClientScript.RegisterClientScriptResource(this.GetType(), "SelleZo.Sequence.Client.Web.UI.Script.ModalWindow.js");
            Page.ClientScript.RegisterClientScriptResource(this.GetType(), "SelleZo.Sequence.Client.Web.UI.Script.RecipientsTreeView.js");
            base.OnLoad(e);
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            var recipientSourceCtlName = String.Empty;
            // Only the first, non-postback response defines recipientSourceCtlName and
            // getRecipientSourceCtl.
            if (!this.Page.IsPostBack)
            {
                string recipientCtl = this.Page.Request.QueryString["recipientCtl"];
                if (!string.IsNullOrEmpty(recipientCtl))
                {
                    recipientSourceCtlName = recipientCtl;
                }
                // JavaScriptStringEncode escapes quotes and backslashes so the query-string value
                // cannot end the literal early; an absent recipientCtl yields an empty name.
                this.Page.ClientScript.RegisterClientScriptBlock(this.GetType(), "clientControls", string.Format("var recipientSourceCtlName = '{0}';", HttpUtility.JavaScriptStringEncode(recipientSourceCtlName)), true);
                StringBuilder sb = new StringBuilder();
                sb.Append("function getRecipientSourceCtl() {\n");
                // Without parentWindowName the source control is looked up in the parent document;
                // with it, in the parent's frame of that name, e.g. main gives
                // window.parent.frames['main'].
                if (String.IsNullOrEmpty(ParentWindowName))
                {
                    sb.Append("return window.parent.document.getElementById(recipientSourceCtlName).value;");
                }
                else
                {
                    sb.AppendFormat("return window.parent.frames['{0}'].document.getElementById(recipientSourceCtlName).value;", HttpUtility.JavaScriptStringEncode(ParentWindowName));
                }
                sb.Append("}");
                this.Page.ClientScript.RegisterClientScriptBlock(this.GetType(), "getRecipientSourceCtl", sb.ToString(), true);
            }
        }

        protected override void Render(HtmlTextWriter writer)
        {
            // The class is set at render time, so it follows the current culture's direction on
            // every response.
            if (GlobalizationInfo.Current.IsRightToLeft)
            {
                CssClass = "weView weViewRtl";
            }
            else
            {
                CssClass = "weView";
            }
            base.Render(writer);
        }

        private void OnSubmitButtonClick(object sender, EventArgs e)
        {
            IList<Recipient> checkedRecipients = GetCheckedRecipients();
            StringBuilder sb = new StringBuilder();
            System.Web.Script.Serialization.JavaScriptSerializer ser = new System.Web.Script.Serialization.JavaScriptSerializer();
            // The converter decides how each Recipient is written to JSON.
            ser.RegisterConverters(new[] { new RecipientListJavaScriptConverter() });
            string parentWindowName = this.Context.Request.QueryString["parentWindowName"];
            string hiddenName = this.Context.Request.QueryString["hiddenName"];
            string textBoxName = this.Context.Request.QueryString["textBoxName"];
            // The JSON and the three query-string names are each string-encoded so they fit inside
            // single-quoted script arguments; the call runs when the postback response loads,
            // handing the list to the opener.
            sb.AppendFormat("closeTreeWindow('{0}', '{1}', '{2}', '{3}');",
                HttpUtility.JavaScriptStringEncode(ser.Serialize(checkedRecipients)),
                HttpUtility.JavaScriptStringEncode(parentWindowName),
                HttpUtility.JavaScriptStringEncode(hiddenName),
                HttpUtility.JavaScriptStringEncode(textBoxName));

            Page.ClientScript.RegisterClientScriptBlock(this.GetType(), "saveAndClose", sb.ToString(), true);
        }

        private void OnRecipientsTreePreRender(object sender, EventArgs e)
        {
            // Nodes are built only on the first request; on postbacks no nodes are added here.
            if (!Page.IsPostBack)
            {
                var recipientsModel = model.RootItem;
                var rootTreeNode = CreateTreeNode(recipientsModel);
                rootTreeNode.Checkable = false;
                // Only the first child of the built root is added, so the model's root item itself
                // never appears; that child becomes Nodes[0], which GetCheckedRecipients treats as
                // the select-all node.
                recipientsTree.Nodes.Add(rootTreeNode.Nodes[0]);
                recipientsTree.ExpandAllNodes();
            }
            if (!CanSelectAllRecipients)
            {
                // The tree's client id is exposed as a global script variable under the same
                // condition that adds the validator.
                Page.ClientScript.RegisterClientScriptBlock(this.GetType(), "recipientTreeClientId", string.Format("var recipientTreeClientId = '{0}';", recipientsTree.ClientID), true);
            }
        }

        /// <summary>
        /// Creates a <c>TreeNode</c> control from the specified <c>HierarchyItem</c>.
        /// </summary>
        /// <param name="item">The specified <c>HierarchyItem</c>.</param>
        /// <returns>A <c>TreeNode</c> control that represents the specified <c>HierarchyItem</c>.</returns>
        private RadTreeNode CreateTreeNode(HierarchyItem item)
        {
            HierarchyItem root = item;

            // The title is HTML-encoded for display; PopulateCheckedNodes decodes it again for
            // individual recipients.
            RadTreeNode node = new RadTreeNode(HttpUtility.HtmlEncode(root.Title), root.Value);
            if (root.Value != null)
            {
                // Values starting with A get path A; others get a path built from their own M
                // value and a G-prefixed parent, e.g. M7 under G2 gives G2/M7, and G3 without a G
                // parent gives G3.
                if (!root.Value.StartsWith("A"))
                {
                    string currentValue = string.Empty;
                    if (root.Value.StartsWith("M"))
                    {
                        var message = root.Tag as MessageInstance;
                        if (message != null && !string.IsNullOrEmpty(message.To.Email))
                        {
                            // When the message has an email, it is appended in parentheses after
                            // the title, and that text later becomes the recipient name.
                            node.Text = string.Format("{0} ({1})", node.Text, message.To.Email);
                        }
                        currentValue += root.Value;                        
                    }
                    if (root.Parent != null && root.Parent.Value != null && root.Parent.Value.StartsWith("G"))
                    {
                        currentValue = root.Parent.Value + "/" + currentValue;
                    }
                    else if (root.Value.StartsWith("G"))
                    {
                        currentValue = root.Value;
                    }
                    node.Attributes["path"] = currentValue;
                }
                else
                {
                    node.Attributes["path"] = "A";
                }

                // item and root still refer to the same node here, so both icon ids come from this
                // item.
                node.ImageUrl = ImageBaseUrl + (GlobalizationInfo.Current.IsRightToLeft ? item.RtlIconId : root.IconId);
            }

            if (root.Nodes != null && root.Nodes.Count > 0)
            {
                // When the first child's Tag is the string QueueNode, that child is skipped and
                // its children are attached directly to this node.
                string s = root.Nodes[0].Tag as string;
                if (s != null)
                {
                    if (s == "QueueNode")
                    {
                        root = root.Nodes[0];
                    }
                }
            }

            // Each child is converted recursively, depth first, in model order.
            if (root.Nodes.Count > 0)
            {
                foreach (HierarchyItem current in root.Nodes)
                {
                    node.Nodes.Add(CreateTreeNode(current));
                }
            }

            return node;
        }

        private IList<Recipient> GetCheckedRecipients()
        {
            IList<Recipient> recipients = new List<Recipient>();
            // A checked top node stands for everyone: a single entry named AllRecipientsName with
            // zero ids replaces any individual selection.
            if (recipientsTree.Nodes[0].Checked)
            {
                recipients.Add(new MessageInstanceRecipient(model.AllRecipientsName, default(long), default(int)));
            }
            else
            {
                foreach (RadTreeNode node in recipientsTree.Nodes[0].Nodes)
                {
                    PopulateCheckedNodes(recipients, node);
                }
            }

            return recipients;
        }

        private void PopulateCheckedNodes(IList<Recipient> recipients, RadTreeNode node)
        {
            if (node.Value.StartsWith("G"))
            {
                // A group collapses into one entry when every node returned by GetAllNodes is
                // checked; if that returns nothing, All is true and the group is added as well.
                if (node.GetAllNodes().All(n => n.Checked))
                {
                    // The value is parsed after its first letter, e.g. G12 gives group key 12,
                    // with the recipient id left at zero; a non-numeric remainder makes Parse
                    // throw FormatException.
                    int key = Int32.Parse(node.Value.Substring(1));
                    recipients.Add(new MessageInstanceRecipient(node.Text, default(long), key));
                }
                else
                {
                    foreach (RadTreeNode childNode in node.Nodes)
                    {
                        PopulateCheckedNodes(recipients, childNode);
                    }
                }
            }
            else
            {
                if (node.Checked)
                {
                    // E.g. M42 under G12 gives recipient 42 with parent 12; without a G-prefixed
                    // parent, the parent id stays 0.
                    long recipientId = Int64.Parse(node.Value.Substring(1));
                    int parentNodeId = 0;
                    var parentNode = node.ParentNode;
                    if (parentNode != null && parentNode.Value.StartsWith("G"))
                    {
                        parentNodeId = Int32.Parse(parentNode.Value.Substring(1));
                    }
                    // HtmlDecode undoes the encoding from CreateTreeNode, so the name keeps the
                    // appended email in parentheses when one was shown.
                    recipients.Add(new MessageInstanceRecipient(HttpUtility.HtmlDecode(node.Text), recipientId, parentNodeId));
                }
            }
        }

        private void SetupValidation()
        {
            // The check runs only in the browser through validateAllNodesChecked, shows nothing
            // inline because Display is None, and reports through the summary's message box.
            CustomValidator validator = new CustomValidator();
            validator.ClientValidationFunction = "validateAllNodesChecked";
            validator.ErrorMessage = this.model.AllRecipientsCheckedValidationMessage;
            validator.EnableClientScript = true;
            validator.Display = ValidatorDisplay.None;
            Controls.Add(validator);

            ValidationSummary summary = new ValidationSummary();
            summary.ID = "ValidationSummary";
            summary.ShowMessageBox = true;
            summary.ShowSummary = false;
            string group;
            // The chained assignment gives the submit button, the validator and the summary one
            // group name, so only the submit button triggers this check.
            submitButton.ValidationGroup = group = validator.ValidationGroup = "RecipientsTreeValidationGroup";
            summary.ValidationGroup = group;
            Controls.Add(summary);
        }

        #region Implementation of IWebDialogWindow

        string IWebDialogWindow.Title
        {
            get
            {
                // Title and header both show WindowTitleText.
                return this.model.WindowTitleText;
            }
        }

        string IWebDialogWindow.HeaderText
        {
            get
            {
                return this.model.WindowTitleText;
            }
        }

        string IWebDialogWindow.HeaderImage
        {
            get
            {
                // The same header image is used for both text directions.
                return "RecallMessage.png";
            }
        }

        string IWebDialogWindow.HeaderRtlImage
        {
            get
            {
                return "RecallMessage.png";
            }
        }

        #endregion
    }
}
