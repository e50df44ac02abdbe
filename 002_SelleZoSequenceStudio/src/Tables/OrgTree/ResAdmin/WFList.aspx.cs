/*
 * Grants or removes one permission setting on one or more active workflows for the group given by
 * the OrgID query string. Page_Load wires client handlers, loads localized texts, writes Key and
 * message texts as script variables, and lists active workflows by name. ButUpdate_Click reads the
 * permission, cascade, entire-organization and sub-group choices plus a comma-separated list of
 * selected workflow ids. It applies one Permission per id and redirects to OrgRes.aspx with the
 * same Key. Any exception along the way is shown through ShowError instead.
 */
using System;
using System.Linq;

using SelleZo.Sequence.Obs;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Security;

namespace SelleZo.Sequence.Studio.Tables.OrgTree.ResAdmin
{
    public class WFList : BasePages.ObsGroupSecuredPage
    {
        /// <summary>
        /// Group id from the OrgID query string, used both to load the group and as the group in
        /// every Permission created.
        /// </summary>
        private int orgId;
        private string[] texts; private string[] buttons; private string[] messages;

        protected System.Web.UI.HtmlControls.HtmlGenericControl BodyTag;
        protected System.Web.UI.HtmlControls.HtmlForm wfListForm;
        protected System.Web.UI.HtmlControls.HtmlTableCell tdHeader;
        protected System.Web.UI.HtmlControls.HtmlTableCell tdTitleLeft;
        protected System.Web.UI.HtmlControls.HtmlTableCell tdTitleRight;
        protected System.Web.UI.WebControls.ListBox WFListBox;
        protected System.Web.UI.HtmlControls.HtmlSelect selectWF;
        protected System.Web.UI.HtmlControls.HtmlTableCell tdPerm;
        protected System.Web.UI.HtmlControls.HtmlSelect Perm;
        protected System.Web.UI.HtmlControls.HtmlTableCell tdCascade;
        protected System.Web.UI.HtmlControls.HtmlSelect Cascade;
        protected System.Web.UI.HtmlControls.HtmlTableCell tdPublic;
        protected System.Web.UI.HtmlControls.HtmlInputCheckBox chkSub;
        protected System.Web.UI.WebControls.Button ButUpdate;
        protected System.Web.UI.HtmlControls.HtmlInputButton ButCancel;
        protected System.Web.UI.HtmlControls.HtmlInputHidden EntireOrg;
        protected System.Web.UI.HtmlControls.HtmlInputHidden selectedWf;

        protected override void OnPreInit(EventArgs e)
        {
            // 0 is the fallback passed to Util.NVL when OrgID is missing.
            orgId = Util.NVL(Request.QueryString["OrgID"], 0);
            this.group = ObsService.GetGroupById(orgId);
            base.OnPreInit(e);
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            // Sends the browser to Main.aspx when the page is not inside a frame.
            Page.ClientScript.RegisterStartupScript(typeof(System.Web.UI.Page), "", "<script type='text/javascript'> if(window.parent.location == window.location){window.navigate('" + Application["GlobalVirtualPath"] + "Main.aspx')}</script>");

            if (CurrentUser.CurrentUserInfo.Ltr)
            {
                BodyTag.Attributes["dir"] = "ltr";
            }
            else
            {
                BodyTag.Attributes["dir"] = "rtl";
            }
            ButUpdate.Attributes.Add("onclick", "return UpdOrg()");
            WFListBox.Attributes.Add("ondblclick", "return WFList_ondblclick()");

            FillPageTexts();

            // Key is JavaScript-encoded; texts[0] and both messages are inserted as returned by
            // GetGlobalPageTexts.
            Response.Write("<script type='text/javascript'> var Key ='" + Web.Security.AntiXss.JavaScriptEncode(Request.QueryString["Key"], false) + "'; var message1 ='" + texts[0] + "'; var message2 ='" + messages[0] + "'; var message3 ='" + messages[1] + "'; </script>");

            // Runs on every request, postbacks included, since there is no IsPostBack check.
            FillWfList();
        }

        private void FillPageTexts() 
        {
        texts = new string[] { "200500", "51", "700", "701", "52", "8301", "541" };
        buttons = new string[] { "123", "23" };
        messages = new string[] { "538", "541" };
        // The id arrays are filled in place with display texts for the current UI culture.
        AdministrationService.GetGlobalPageTexts(texts, buttons, messages, Globalization.GlobalizationInfo.Current.UICulture.Name, "Tables/OrgTree/ResAdmin/WFList.aspx");
        tdHeader.InnerHtml = texts[1];
        tdTitleLeft.InnerHtml = texts[2];
        tdTitleRight.InnerHtml = texts[3];
        tdPerm.InnerHtml = Resources.RsFieldLabels.PermissionAssignmentForWorkflow;
        tdCascade.InnerHtml = texts[5];
        tdPublic.InnerHtml = texts[6];
        ButUpdate.Text = buttons[0];
        ButCancel.Value = buttons[1];
     }

        private void FillWfList()
        {
            // Only active workflows are listed, ordered by name, with the workflow id as each
            // item's value text.
            foreach (SelleZo.Sequence.Workflow w in this.DefinitionService.Workflows.Where(w => w.IsActive).OrderBy(w => w.Name))
            {
                this.WFListBox.Items.Add(new System.Web.UI.WebControls.ListItem(w.Name, w.Id.ToString()));
            }
        }

        protected void ButUpdate_Click(object sender, EventArgs e)
        {
            try
            {
                bool subs = chkSub.Checked;
                // int.Parse throws on an empty or non-numeric value, which lands in the catch and
                // is shown via ShowError.
                ActivityPermissionAccess permAcc = (ActivityPermissionAccess)int.Parse(Perm.Value);
                // Only the exact value "1" means entire organization.
                bool entireOrg = EntireOrg.Value == "1";
                // The parsed int is cast through byte, so only its low byte selects the
                // CascadeType; for example "2" gives value 2.
                CascadeType cascadeType = (CascadeType)(byte)int.Parse(Cascade.Value);

                IAuthorizationService auth = Engine.GetService<IAuthorizationService>();

                // Splits into one part per selected id.
                string[] wfs = selectedWf.Value.Split(new char[] { ',' });
                foreach (string id in wfs)
                {
                    // Parts that give Guid.Empty are skipped, so an empty selectedWf or an empty
                    // part between commas changes nothing.
                    Guid wfId = Util.NVL(id, Guid.Empty);
                    if (wfId != Guid.Empty)
                    {
                        // Every selected workflow gets a Permission with the same access,
                        // entire-organization, cascade and sub-group settings.
                        Permission p = new Permission(wfId, 0, orgId, permAcc, Guid.Empty, 0, entireOrg, cascadeType, subs);

                        // An access of None deletes the workflow permission; any other access adds
                        // it.
                        if (permAcc != ActivityPermissionAccess.None)
                        {
                            auth.AddWorkflowPermission(p);
                        }
                        else
                        {
                            auth.DeleteWorkflowPermission(p);
                        }
                    }
                }

                // Returns to OrgRes.aspx, passing the Key query string on unchanged.
                Response.Redirect("OrgRes.aspx?Key=" + Request.QueryString["Key"]);
            }
            catch (Exception ex)
            {
                // On failure the page stays and shows only the exception message.
                ShowError(ex.Message);
            }
        }

        protected override void OnInit(EventArgs e)
        {
            InitializeComponent();
            base.OnInit(e);
        }

        private void InitializeComponent()
        {
            this.ID = "wfListForm";
        }
    }
}
