/*
 * Web user control that lists the dashboards of the workflow space given in the query string and
 * lets the user create, edit, import and delete them. OnInit builds a DashboardManager from that
 * space id, and every later handler and validator uses it. OnPreRender runs after the click
 * handlers. It sets the localized texts, rebinds the list, wires the import popup and registers
 * the scripts that close the creation dialog. A new name must pass the length, uniqueness and
 * pattern validators before CreateDashboard runs.
 */
using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Rad.Web.UI;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.Web.Security;

namespace SelleZo.Sequence.Analytics.Design
{
    public class DashboardPart : SequenceUserControl
    {

        private IDashboardManager manager;

        protected RadWindow NewDashboardWindow;

        protected UpdatePanel NewDashboardWindowUpdatePanel;

        protected Label NewDashboardNameLabel;

        protected TextBox NewDashboardNameTextBox;

        protected RequiredFieldValidator DashboardNameRequiredFieldValidator;

        protected CustomValidator NewLengthValidator;

        protected CustomValidator DashboardNameExistsValidator;

        protected CustomValidator DashboardNameRegExValidator;

        protected Button CreateDashboardButton;

        protected Button CloseDialogButton;

        protected System.Web.UI.HtmlControls.HtmlGenericControl PartDiv;

        protected Label ReportsLabel;

        protected System.Web.UI.HtmlControls.HtmlGenericControl spanImport;

        protected LinkButton ImportDashboard;

        protected UpdatePanel DashboardListUpdatePanel;

        protected ListView DashboardListView;

        protected LinkButton NewDashboardLinkButton;

        /// <summary>
        /// Parsed again from the query string on each access. Whatever TryParse leaves in result is
        /// returned, whether or not parsing succeeded.
        /// </summary>
        private Guid WorkflowSpaceId
        {
            get
            {
                GuidUtil.TryParse(Request.QueryString["WorkflowSpaceId"], out var result);
                return result;
            }
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            // Built in OnInit so the manager exists before postback validators and click handlers
            // run later in the page lifecycle.
            manager = new DashboardManager(WorkflowSpaceId);
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            ReportsLabel.Text = Rs.SequenceAnalysticsPartTitle;
            PartDiv.Attributes["title"] = Rs.AnalyticsPartTooltip;
            ImportDashboard.ToolTip = Rs.ImportDashboardTooltip;
            NewDashboardLinkButton.Text = Rs.NewDashboard;
            if(CurrentUser.CurrentUserInfo.Culture.TextInfo.IsRightToLeft)
            {
                spanImport.Attributes["class"] = "import rtl";
            }
            // Binding here, after the event handlers, lets the list show dashboards created or
            // deleted in the same postback.
            DashboardListView.DataSource = manager.GetDashboards();
            DashboardListView.DataBind();
            // Lets the New Dashboard link open the dialog window on the client.
            NewDashboardWindow.OpenerElementID = NewDashboardLinkButton.ClientID;
            OpenWindowOptions openWindowOptions = new OpenWindowOptions(this)
            {
                Url = string.Format("~/Web/UI/Analytics/Deployment/DashboardImport.aspx?workflowSpaceId={0:N}", WorkflowSpaceId),
                Width = Unit.Pixel(810),
                Height = Unit.Pixel(600),
                Center = true,
                ShowToolBar = false,
                ShowLocation = false,
                ShowDirectories = false,
                ShowStatusBar = false,
                Scrollable = true,
                Resizable = true,
                CopyHistory = false,
                CancelPostBack = true
            };
            // The import link opens the import page in a popup sized 810 by 600 pixels, built from
            // the options above.
            ImportDashboard.OnClientClick = Page.ClientScript.GetOpenWindowReference(openWindowOptions);
            RegisterClientScripts();
        }

        protected void OnDashboardListViewItemDataBound(object sender, ListViewItemEventArgs e)
        {
            if(e.Item.ItemType == ListViewItemType.DataItem)
            {
                ListViewDataItem listViewDataItem = e.Item as ListViewDataItem;
                // Rows whose data item is not a Dashboard are left unfilled.
                if(!(listViewDataItem is null) && listViewDataItem.DataItem is Dashboard dashboard)
                {
                    e.Item.FindControl<Label>("ItemTemplateNameLabel").Text = AntiXss.HtmlEncode(dashboard.Name);
                    ImageButton imageButton = e.Item.FindControl<ImageButton>("DeleteDashboardImageButton");
                    imageButton.AlternateText = Rs.Delete;
                    // The name is HTML-encoded before it is placed into the text of the confirm
                    // prompt.
                    imageButton.OnClientClick = $"return confirm(\"{string.Format(Rs.DeleteDashboardConfirm, AntiXss.HtmlEncode(dashboard.Name))}\");";
                    // OnDeleteDashboardImageButtonClick reads this id back when the button is
                    // clicked.
                    imageButton.CommandArgument = dashboard.Id.ToString();
                    imageButton.ToolTip = Rs.DeleteTooltip;
                    ImageButton imageButton2 = e.Item.FindControl<ImageButton>("EditDashboardImageButton");
                    imageButton2.AlternateText = Rs.Edit;
                    imageButton2.ToolTip = Rs.EditDashboardTooltip;
                    // Returning false keeps the button from posting back. Instead, the editor
                    // popup opens for this space and dashboard.
                    imageButton2.OnClientClick = $"openWizardWindow(\"../Web/UI/Analytics/Default.aspx?workflowSpaceId={WorkflowSpaceId}&dashboardId={dashboard.Id}\",950,700,\"\"); return false;";
                }
            }
        }

        protected void OnNewDashboardCreateRadButtonClick(object sender, EventArgs e)
        {
            // This method acts only when every validator on the page passed, including the
            // server-side length, name-exists and pattern checks below.
            if(Page.IsValid)
            {
                Guid dashboardId = manager.CreateDashboard(NewDashboardNameTextBox.Text);
                NewDashboardNameTextBox.Text = string.Empty;
                // Both scripts are registered against the button so they run after the partial
                // update. closeDashboardWindow is defined in RegisterClientScripts.
                ScriptManager.RegisterStartupScript(CreateDashboardButton, CreateDashboardButton.GetType(), "createClicked", "closeDashboardWindow();", true);
                // The 500 ms delay opens the editor after the dialog has closed.
                ScriptManager.RegisterStartupScript(CreateDashboardButton, CreateDashboardButton.GetType(), "openEditor", $"$(function(){{setTimeout(function() {{ openWizardWindow(\"../Web/UI/Analytics/Default.aspx?workflowSpaceId={WorkflowSpaceId}&dashboardId={dashboardId}\",950,700,'{NewDashboardNameTextBox.Text}');}}, 500); }});", true);
                // Refreshes the list panel. OnPreRender has not run yet, so it rebinds with the
                // new dashboard included.
                DashboardListUpdatePanel.Update();
            }
        }

        protected void OnDashboardNameExistsValidatorServerValidate(object source, ServerValidateEventArgs args)
        {
            // The comparison is case-insensitive, so "Sales" is rejected when "sales" exists. If
            // no name matches, IsValid is left as it was.
            if(manager.GetDashboards().Any((Dashboard m) => m.Name.ToLower() == NewDashboardNameTextBox.Text.ToLower()))
            {
                args.IsValid = false;
            }
        }

        private void RegisterClientScripts()
        {
            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.Append("function closeDashboardWindow() {");
            stringBuilder.AppendFormat("var oWnd = $find('{0}');\n", NewDashboardWindow.ClientID);
            stringBuilder.Append("oWnd.close();\n");
            stringBuilder.Append("NewDashboardNameTextBox.value = '';\n");
            stringBuilder.Append("}\n");
            // On dialog close, this clears the name box and hides every validator message, so
            // reopening the dialog shows no stale errors.
            stringBuilder.Append("function onDashboardClientClose() { \r\n                                    NewDashboardNameTextBox.value = '';\r\n                                    for (i = 0; i < Page_Validators.length; i++) {\r\n                                         Page_Validators[i].style.visibility = 'hidden';\r\n                                    }\r\n                                }");
            ScriptManager.RegisterClientScriptBlock(Page, typeof(Page), "closeWindow", stringBuilder.ToString(), true);
            ScriptManager.GetCurrent(Page).RegisterControlOnClient(NewDashboardNameTextBox);
        }

        protected void OnDeleteDashboardImageButtonClick(object sender, ImageClickEventArgs e)
        {
            // A sender that is not an ImageButton, or an argument that does not parse, deletes
            // nothing.
            if(sender is ImageButton imageButton && GuidUtil.TryParse(imageButton.CommandArgument, out var result))
            {
                manager.DeleteDashboard(result);
            }
        }

        protected void OnNewLengthValidatorServerValidate(object source, ServerValidateEventArgs args)
        {
            // A value of up to 50 characters passes; 51 characters fail.
            args.IsValid = args.Value.Length <= 50;
        }

        protected void OnDashboardNameRegExValidatorServerValidate(object source, ServerValidateEventArgs args)
        {
            // The first character must be a word character that is not a digit, and the rest may
            // be only word characters or whitespace. "Q3 Sales" passes, while "3Q" and "Sales-2"
            // fail.
            Regex regex = new Regex("^[^\\d\\W]+[\\w\\s]*$");
            args.IsValid = regex.IsMatch(args.Value);
        }

        protected void OnDashboardListViewLayoutCreated(object sender, EventArgs e)
        {
            // The literal is found when the layout is created and then given its localized title.
            DashboardListView.FindControl<Literal>("DashboardsTitleLiteral").Text = Rs.Dashboards;
        }
    }
}
