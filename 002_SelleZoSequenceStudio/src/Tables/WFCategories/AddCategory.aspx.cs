/*
 * Adds a workflow category under a parent, or renames that parent when the Mode parameter is
 * "EDIT" in any case. The parent's key is read from the OrgCookie cookie, where Guid.Empty stands
 * for the top level. On first load the page reads the parent's level and name, stores the new
 * level (parent level + 1) in ViewState and sets the title. Add_Click then calls
 * AdministrationService and emits a script that refreshes the opener's workspace and the tree
 * frame, or shows an alert if saving fails.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Monitoring;
using System.Web.SessionState;
using SelleZo.Sequence;
using System.Text;
using System.Web;
using SelleZo.Sequence.Studio.BasePages;
using SelleZo.Sequence.Studio.Resources;

namespace SelleZo.Sequence.Studio.Tables.WFCategories
{
	public class AddCategory : AdministrationSecuredPage
	{
		/// <summary>
		/// Parsed from the cookie on every request, so it is available to Add_Click on postback.
		/// </summary>
		Guid categoryId;

		/// <summary>
		/// Recomputed on the first load and restored from ViewState on postbacks.
		/// </summary>
		byte newLevel;

		protected HtmlGenericControl body;
		protected HtmlForm addCategoryForm;
		protected Label lblTitle;
		protected Label lblName;
		protected TextBox txt0;
		protected Button Add;
		protected HtmlInputButton reset1;

		/// <summary>
		/// Chooses the permission error text by mode. This reads Request["Mode"] from any request
		/// collection, unlike the query-string reads elsewhere.
		/// </summary>
		protected override void InitializePermissionViolationMessage()
		{
            string mode = Request["Mode"];

			if (mode != null && mode.ToUpper() == "EDIT")
			{
				this.PermissionViolationMessage = "You don't have sufficient permissions to edit a workflow category.";
			}
			else
			{
                this.PermissionViolationMessage = "You don't have sufficient permissions to add a workflow category.";
			}
		}

		#region Page Load
		protected void Page_Load(object sender, System.EventArgs e)
		{
			
			categoryId = new Guid(Request.Cookies["OrgCookie"].Value);

			// A top-level parent keeps level 0, so its new child gets level 1.
			byte categoryLevel = 0;

            IDataReader sqlSelectResult = null;

            lblName.Text = RsFieldLabels.Name;
			string mode = Request.QueryString["Mode"];
            string categoryName = String.Empty;
			if(CurrentUser.CurrentUserInfo.Ltr)
			{
				body.Attributes["dir"] = "ltr";
			}
			else
			{
                body.Attributes["dir"] = "rtl";
			}
			if(!IsPostBack)
			{
				try
				{
                    if (categoryId == Guid.Empty)
                    {
                        categoryLevel = 0;
                    }
                    else
                    {
                        // Select Category
                        sqlSelectResult = AdministrationService.GetCategory(categoryId);

                        // If the parent row is not found, the level stays 0 and the name stays
                        // empty.
                        if (sqlSelectResult.Read())
                        {
                            if (categoryId != Guid.Empty)
                            {
                                categoryLevel = (byte)sqlSelectResult["fldLevelId"];
                                categoryName = sqlSelectResult["fldName"].ToString();
                            }
                            if (mode != null && mode.ToUpper() == "EDIT")
                            {
                                this.txt0.Text = sqlSelectResult["fldName"].ToString();
                            }
                        }
                    }
				}
				catch(Exception exc)
				{
                    Util.LogError(exc, @"Tables/WFCategories/AddCategory.aspx", "Page_Load");
				}
				finally
				{
                    // The reader is closed even when the lookup throws.
                    if (sqlSelectResult != null)
                    {
                        sqlSelectResult.Close();
                    }
				}

                if (mode != null && mode.ToUpper() == "EDIT")
				{
                    Add.Text = RsButtons.Save;
				}
				else
				{
                    Add.Text = RsButtons.Add;
				}
				// Get the level of the new category

				newLevel = this.GetNewLevel(categoryLevel);
				// Page fields do not survive between requests, so the level is kept in ViewState
				// for the postback that saves.
				this.ViewState["NewLevel"] = newLevel;
				this.GetTitle(categoryName);
			}
			else
			{
				newLevel = (byte)this.ViewState["NewLevel"];
			}
            reset1.Value = RsButtons.Cancel;

			this.RegisterJSVariables();
		}
		#endregion

		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
		}
		#endregion

		/// <summary>
		/// Writes the localized alert texts into client variables for the page's script. The key
		/// "variables" makes ASP.NET register the block only once per request.
		/// </summary>
		protected void RegisterJSVariables()
		{
			StringBuilder sb = new StringBuilder();
			sb.Append("<script type=\"text/javascript\">\n<!--\n\t");

			sb.AppendFormat("var nameEmpty = \"{0}\";\n\t", RsAlerts.NameEmpty);
			sb.AppendFormat("var ampersandNotSupported = \"{0}\";\n\t", RsAlerts.AmpersandNotSupported);
			sb.AppendFormat("var testConnectionSucceeded = \"{0}\";\n\t", RsAlerts.TestConnectionSucceeded);
			sb.AppendFormat("var testConnectionFailed = \"{0}\";\n", RsAlerts.TestConnectionFailed);
			sb.Append("//-->\n</script>\n");
			this.ClientScript.RegisterClientScriptBlock(typeof(Page), "variables", sb.ToString());

		}

		/// Get the title for this page
		private void GetTitle(string categoryName)
		{
            string mode = Request["Mode"];
            string result;

			if(mode != null && mode.ToUpper() == "EDIT")
			{
			   result = RsFieldLabels.EditCategory;
			}
			else
			{
               result = RsFieldLabels.AddCategoryTo;
			}

            // The top level has no record, so the generic categories label is used as its name.
            if (categoryId == Guid.Empty)
            {
                categoryName = RsFieldLabels.Categories;
            }

			// The category name is HTML-encoded before it goes into the label.
			lblTitle.Text = result + ": " + HttpUtility.HtmlEncode(categoryName);
		}
		
		// Get the level of the new category
		protected byte GetNewLevel(byte categoryLevel)
		{
			// Adds one to the parent level. The int result is cast back to byte, so in the default
			// unchecked context 255 becomes 0.
			return categoryLevel = (byte)(categoryLevel + 1);
		}
		
		// Save the changes to the DB
		protected void Add_Click(object sender, System.EventArgs e)
		{
            // In add mode, result stays as the parent key, so the tree refreshes the parent node.
            // In edit mode it is the Guid returned by UpdateCategory.
            Guid result = categoryId;
            Guid tempGuid;

            string mode = Request.QueryString["Mode"];
            StringBuilder sb = new StringBuilder();
			try
            {
				if (mode != null && mode.ToUpper() == "EDIT")
				{
                    result = AdministrationService.UpdateCategory(categoryId, this.txt0.Text);
				}
				else
				{
                    tempGuid = Guid.NewGuid();
                    AdministrationService.AddCategory(tempGuid, this.txt0.Text, string.Empty, this.categoryId, this.newLevel);
				}
				sb.Append("<script type=\"text/javascript\">\n<!--\n\t");
                sb.Append("try{window.parent.opener.top.refreshRootWorkspaceNode();}catch (ex) { }  \n");
				
                sb.AppendFormat("window.parent.frames[\"FLeft\"].IFrameTree.IFDocAction.navigate(\"TreeAction.aspx?Key={0}\");\n",result);
				sb.Append("//-->\n</script>\n");
			}
            catch (Exception exc)
            {
                // Show error message in case saving the category didn't succeed.
                sb.Append("<script type=\"text/javascript\">\n<!--\n\t");
                // An exception message containing "unique" is treated as a duplicate name and only
                // alerts. Other failures alert and also step the browser back one page.
                if (exc.Message.IndexOf("unique", StringComparison.InvariantCultureIgnoreCase) != -1)
                {
                    sb.AppendFormat("alert(\"{0}\");\n\t", RsAlerts.RecordAlreadyExistsInTable);
                }
                else
                {
                    sb.AppendFormat("alert(\"{0}\");\n\t", RsAlerts.FailedSaveDataToTable);
                    sb.Append("window.history.back(1);\n");
                }
                sb.Append("//-->\n</script>\n");
            }
			// The success or error script is registered in both cases and runs when the page
			// reloads.
			this.ClientScript.RegisterStartupScript(typeof(Page), "addClick", sb.ToString());

		}

	}
}
