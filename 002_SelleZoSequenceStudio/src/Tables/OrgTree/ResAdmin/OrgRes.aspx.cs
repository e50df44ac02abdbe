/*
 * Renders a read-only summary of one org group's resource permissions. It builds a header, a table
 * of the group's administrators and a table of the workflows the group holds permissions on.
 * Page_Load loads the localized texts first, because both table builders read texts by index. It
 * then builds the managers table, which sets OrgID, before the workflow table, which puts OrgID
 * into each row's link. Each table is built in memory and rendered into a div in a finally block.
 * Rows already added are therefore written out even if building throws, though the exception still
 * propagates.
 */
using System;
using System.IO;
using System.Text;
using System.Linq;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Obs;
using SelleZo.Sequence.Security;


namespace SelleZo.Sequence.Studio.Tables.OrgTree.ResAdmin
{
    public class OrgRes : BasePages.ObsGroupSecuredPage
    {
        /// <summary>
        /// Filled in place by GetTextOfPage and read by index 1 to 7 in the table builders.
        /// </summary>
        private string[] texts;
        private string[] textButton;
        
        /// <summary>
        /// Raw Key query string, used to look up the group and passed back in the AsignPermB.aspx
        /// links as Key.
        /// </summary>
        String orgNum;
        /// <summary>
        /// Stays empty unless CreateTableManagers finds the group. It must be set before
        /// CreateTableWorkFlows, which copies it into each link's GID parameter.
        /// </summary>
        string OrgID;
        private string culture; 

        protected HtmlGenericControl BodyTag;
        protected HtmlTableCell headerTable;
        protected HtmlGenericControl groupManagerTable;
        protected HtmlInputButton addAdmin;
        protected HtmlGenericControl workFlowTable;
        protected HtmlInputButton addWorkFlow;

        protected override void OnPreInit(EventArgs e)
        {
            // Same group lookup as in the Managers page, with "a" as the fallback passed to
            // Util.NVL.
            string group = Util.NVL(Request.QueryString["Key"], "a");
            int groupId = GetGroupId(group);
            this.group = ObsService.GetGroupById(groupId);
            base.OnPreInit(e);
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            if (CurrentUser.CurrentUserInfo.Ltr)
            {
                BodyTag.Attributes["dir"] = "ltr";
            }
            else
            {
                BodyTag.Attributes["dir"] = "rtl";
            }

            // Sends the browser to Main.aspx when the page is not loaded inside a frame.
            Page.ClientScript.RegisterStartupScript(typeof(Page), "script", "<script type='text/javascript'> if(window.parent.location == window.location){window.navigate('" + Application["GlobalVirtualPath"] + "Main.aspx')}</script>");
            // Reset here so it ends up empty when CreateTableManagers finds no group.
            OrgID = String.Empty;
            orgNum = Request.QueryString["Key"];

            // Order matters: texts must be loaded before either table reads texts[n], and the
            // managers table must set OrgID before the workflow table uses it.
            GetTextOfPage();

            CreateTableManagers();
            CreateTableWorkFlows();

            // Written with Response.Write during Page_Load, so this script goes into the output
            // ahead of the rendered page markup.
            Response.Write("<script type='text/javascript'>OrgId='" + OrgID + "';</script>");
        }

        protected override void OnInit(EventArgs e)
        {
            InitializeComponent();
            base.OnInit(e);
        }

        #region Web Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
        }

        #endregion


        /// <summary>
        /// Header cell with class clsTitle, centered, with a 2px border. The text is used as given,
        /// without encoding.
        /// </summary>
        private TableCell CreateTitleCell(string text)
        {
            TableCell tc = new TableCell();
            tc.CssClass =  "clsTitle";
            tc.Attributes["align"] = "center";
            tc.Text = text;
            tc.BorderWidth = System.Web.UI.WebControls.Unit.Pixel(2);
            return tc;
        }


        /// <summary>
        /// The control, an icon in both callers, is added before a label whose text starts with a
        /// space, which separates icon and caption.
        /// </summary>
        private TableCell CreateTitleCell(string text, HtmlControl control)
        {
            TableCell tc = new TableCell();
            tc.CssClass = "clsTitle";
            Label lb = new Label();
            lb.Text = " "+text;
            tc.BorderWidth = System.Web.UI.WebControls.Unit.Pixel(2);
            tc.Controls.Add(control);
            tc.Controls.Add(lb);
            tc.Attributes["align"] = "center";
            return tc;
        }

    

        /// <summary>
        /// Data cell whose text is used as given; callers HTML-encode user-supplied names before
        /// passing them in.
        /// </summary>
        private TableCell CreateCell(string text)
        {
            TableCell tc = new TableCell();
            tc.CssClass = "clsEmpData";
            tc.Text = text;
            tc.BorderWidth = System.Web.UI.WebControls.Unit.Pixel(2);
            return tc;
        }

        /// <summary>
        /// Data cell holding one control, such as a button or checkbox, centered with
        /// align="middle".
        /// </summary>
        private TableCell CreateCell(Control control)
        {
            TableCell tc = new TableCell();
            tc.CssClass = "clsEmpData";
            tc.Attributes.Add("align","middle");
            tc.Controls.Add(control);
            tc.BorderWidth = System.Web.UI.WebControls.Unit.Pixel(2);
            return tc;
        }

        /// <summary>
        /// Renders the table to a string through an HtmlTextWriter and assigns the markup to the
        /// div's InnerHtml. The table itself is never added to the page's control tree.
        /// </summary>
        private void RenderTable(Table table, HtmlGenericControl div)
        {
            StringBuilder sbHTML = new StringBuilder();
            StringWriter stringWriter = new StringWriter(sbHTML);
            HtmlTextWriter textWriter = new HtmlTextWriter(stringWriter);
            table.RenderControl(textWriter);
            div.InnerHtml = textWriter.InnerWriter.ToString();
            textWriter.Close();
            stringWriter.Close();
        }

        /// <summary>
        /// Full-width table with no cell spacing, 2px padding and a gray border color attribute,
        /// shared by both tables.
        /// </summary>
        private Table CreateTable()
        {
            Table table = new Table();
            table.Width = Unit.Percentage(100);
            table.CellSpacing = 0;
            table.CellPadding = 2;
            table.Attributes.Add("bordercolor", "gray");
            return table;
        }

        /// <summary>
        /// The header row is always added. If the group is not found, the method returns after the
        /// header, and finally still renders a header-only table with OrgID left empty.
        /// </summary>
        private void CreateTableManagers()
        {
                Table table = CreateTable();
                try
                {
                    Group org = ObsService.GetGroupById(GetGroupId(orgNum));
                    if (org != null)
                    {
                        // The header shows a resource label followed by the group's HTML-encoded
                        // display name.
                        headerTable.InnerHtml = Resources.RsFieldLabels.ResourcesPermissionsManagement + " " + Server.HtmlEncode(org.DisplayName);
                        OrgID = Util.NVL(org.GroupId, String.Empty);
                    }

                    TableRow row = new TableRow();
                    HtmlImage img = new HtmlImage();
                    img.Src = "../../../images/treeImg/imgOrg/5.gif";
                    img.Width = 16;
                    img.Height = 16;
                    // Three columns: icon with texts[1], then texts[2], then texts[3] fixed at 10%
                    // width for the action button.
                    row.Cells.Add(CreateTitleCell(texts[1], img));
                    row.Cells.Add(CreateTitleCell(texts[2]));
                    TableCell tc = CreateTitleCell(texts[3]);
                    tc.Width = Unit.Percentage(10);
                    tc.Attributes.Add("align", "middle");
                    row.Cells.Add(tc);
                    table.Rows.Add(row);

                    if (org == null)
                    {
                        return;
                    }
                    // Administrators are listed in DisplayName order, one row each.
                    var admin = ObsService.GetAdminsInGroup(org.GroupId).OrderBy(u => u.DisplayName);
                    foreach (var user in admin)
                    {
                        row = new TableRow();
                        // texts[4] is repeated in the first column of every administrator row.
                        row.Cells.Add(CreateCell(texts[4]));
                        row.Cells.Add(CreateCell(Util.NVL(Server.HtmlEncode(user.DisplayName), String.Empty)));
                        var button = new Button();
                        button.Text = " ... ";
                        button.Style.Add("font-family", "Fantasy");
                        button.Style.Add("font-size", "8px");
                        button.Style.Add("height", "18px");
                        // Each row's button calls the client Manager_onclick and returns its
                        // result.
                        button.Attributes.Add("onclick", "return Manager_onclick();");
                        row.Cells.Add(CreateCell(button));
                        table.Rows.Add(row);                  
                    }
                }
                finally
                {
                    RenderTable(table, groupManagerTable);
                }
        }

        /// <summary>
        /// Builds a five-column table: workflow name, permission description, public flag, cascade
        /// description and an action button. The header uses texts[1], 7, 5, 6 and 3 in that order.
        /// </summary>
        private void CreateTableWorkFlows()
        {
                Table table = CreateTable();
                try
                {
                    TableRow row = new TableRow();
                    HtmlImage img = new HtmlImage();
                    img.Src = "../../../images/TreeImg/ImgAdministration/3.gif";
                    img.Width = 19;
                    img.Height = 16;
                    row.Cells.Add(CreateTitleCell(texts[1], img));
                    row.Cells.Add(CreateTitleCell(texts[7]));
                    row.Cells.Add(CreateTitleCell(texts[5]));
                    row.Cells.Add(CreateTitleCell(texts[6]));
                    TableCell tc = CreateTitleCell(texts[3]);
                    tc.Width = Unit.Percentage(10);
                    tc.Attributes.Add("align", "middle"); 
                    row.Cells.Add(tc);
                    table.Rows.Add(row);

                    // Each group permission is paired with its workflow from DefinitionService and
                    // sorted by workflow name before being keyed by Workflow. ToDictionary throws
                    // if two permissions resolve to equal Workflow keys, and finally then renders
                    // only the header row.
                    var Workflows = AuthorizationService.GetGroupPermissions(GetGroupId(orgNum)).
                        Select(p => new
                                    {
                                        Workflow = DefinitionService.GetWorkflow(p.WorkflowElementId),
                                        Permission = p
                                    }).OrderBy(w => w.Workflow.Name)
                    .ToDictionary(k => k.Workflow, v => v.Permission);

                    foreach (KeyValuePair<Workflow, Permission> WF in Workflows)
                    {
                        row = new TableRow();
                        row.CssClass = "universalClass";
                        row.Style.Add("font-size", "11px");
                        // Permissions that cover the entire organization are drawn in black; all
                        // others are drawn in dimgray.
                        if (WF.Value.IsEntireOrganization)
                        {
                            row.Style.Add("color", "black");
                        }
                        else
                        {
                            row.Style.Add("color", "dimgray");
                        }
                        row.Cells.Add(CreateCell(Server.HtmlEncode(WF.Key.Name)));
                        row.Cells.Add(CreateCell(GetPermissionTypeDesc(WF.Value)));
                        // A disabled, display-only checkbox reflecting PublicMode.
                        HtmlInputCheckBox publicBox = new HtmlInputCheckBox();
                        publicBox.Disabled = true;
                        publicBox.ID = "publicBox";
                        // Only a PublicMode of true checks the box; any other value leaves it
                        // unchecked.
                        if (WF.Value.PublicMode == true)
                        {
                            publicBox.Checked = true;
                            row.Cells.Add(CreateCell(publicBox));
                        }
                        else
                        {
                            publicBox.Checked = false;
                            row.Cells.Add(CreateCell(publicBox));
                        }
                        row.Cells.Add(CreateCell(GetCascadeTypeDesc(WF.Value)));
                        Button b = new Button();
                        b.Text = " ... ";
                        b.Style.Add("font-family", "Fantasy");
                        b.Style.Add("font-size", "8px");
                        b.Style.Add("height", "18px");
                        // Builds the AsignPermB.aspx link from the workflow name, the numeric
                        // access code, OrgID, the workflow id, orgNum, PublicMode and the cascade
                        // label. Spaces in the cascade label become underscores, so "Upper and
                        // Lower Groups" becomes "Upper_and_Lower_Groups".
                        StringBuilder sbpath = new StringBuilder();
                        sbpath.AppendFormat("AsignPermB.aspx?Resource={0}&PermCode={1}&GID={2}&WFID={3}&Key={4}&PublicM={5}&CascadeM={6}",
                            WF.Key.Name, (int)WF.Value.PermissionAccess, OrgID, WF.Key.Id, orgNum, WF.Value.PublicMode, GetCascadeTypeDesc(WF.Value).Replace(" ", "_"));
                        // The path is JavaScript-encoded because it sits inside a single-quoted
                        // string in the onclick handler.
                        b.Attributes.Add("onclick", "WFBtn_onclick('" + Web.Security.AntiXss.JavaScriptEncode(sbpath.ToString(), false) + "')");
                        row.Cells.Add(CreateCell(b));
                        table.Rows.Add(row);
                    }
                }
                finally
                {
                    RenderTable(table, workFlowTable);
                }

        }


        /// <summary>
        /// Maps the four CascadeType values to fixed English labels. Any other value yields an
        /// empty string, which also gives an empty CascadeM in the link.
        /// </summary>
        private string GetCascadeTypeDesc(Permission permission)
        {
            string cascadeType = String.Empty;
                switch (permission.CascadeType)
                {
                    case CascadeType.None:
                        cascadeType = "No Cascade";
                        break;

                    case CascadeType.Upper:
                        cascadeType = "Upper Groups";
                        break;

                    case CascadeType.Lower:
                        cascadeType = "Lower Groups";
                        break;

                    case CascadeType.UpperAndLower:
                        cascadeType = "Upper and Lower Groups";
                        break;
                }
            return cascadeType;
        }


        /// <summary>
        /// Maps access levels to fixed English labels, shown in the table; Resubmit is labelled
        /// "Read and Write". Any other value yields an empty string.
        /// </summary>
        private string GetPermissionTypeDesc(Permission permission)
        {
            string permitType = String.Empty;
                switch (permission.PermissionAccess)
                {
                    case ActivityPermissionAccess.None:
                        permitType = "No Access";
                        break;

                    case ActivityPermissionAccess.Read:
                        permitType = "Read Only";
                        break;

                    case ActivityPermissionAccess.Resubmit:
                        permitType = "Read and Write";
                        break;

                    case ActivityPermissionAccess.FullControl:
                        permitType = "Full Control";
                        break;
                }

            return permitType;
        }


        /// <summary>
        /// Stores the UI culture, writes orgNum as a JavaScript-encoded client variable and fills
        /// texts and textButton in place for the "OrgRes" page key. Both Add buttons take their
        /// label from resources instead.
        /// </summary>
        private void GetTextOfPage()
        {
            culture = Globalization.GlobalizationInfo.Current.UICulture.Name;
                
            Response.Write("<script type='text/javascript'>orgNum='" + Web.Security.AntiXss.JavaScriptEncode(orgNum, false) + "';</script>");

            texts = new string[] { "530", "631", "634", "108", "635", "541", "8301", "632" };
            textButton = new string[] { "1" };
            AdministrationService.GetGlobalPageTexts(texts, textButton, null, culture, 
                "OrgRes");
            addAdmin.Value = Resources.RsButtons.Add;
            addWorkFlow.Value = Resources.RsButtons.Add;
        }

    }
}
