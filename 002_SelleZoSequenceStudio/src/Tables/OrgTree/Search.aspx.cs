/*
 * Search form for the organization tree. On each load it fills the button and the two search-mode
 * options with system texts. On postback it registers a script that loads SearchResults.aspx into
 * the frame FRight, passing the mode, the ReadOnly flag and the search text.
 */
using System;
using System.Web.UI;
using SelleZo.Sequence.Studio.Controls.Web;

namespace SelleZo.Sequence.Studio.Tables.OrgTree
{
	public class Search : SelleZo.Sequence.Studio.BasePages.ObsSecuredPage
	{
		protected System.Web.UI.HtmlControls.HtmlForm Form1;
		protected System.Web.UI.WebControls.DropDownList cmbSearch;
		protected System.Web.UI.HtmlControls.HtmlInputText txtName;
		protected System.Web.UI.HtmlControls.HtmlInputSubmit btnSearch;
		protected System.Web.UI.WebControls.TextBox txtSearch;

		protected void Page_Load(object sender, System.EventArgs e)
		{
			btnSearch.Value = Util.GetSystemText(9103);
			// cmbSearch must already contain at least two items.
			cmbSearch.Items[0].Text = Util.GetSystemText(531);
			cmbSearch.Items[1].Text = Util.GetSystemText(787);

			if(Page.IsPostBack)
			{
				string _mode = Server.HtmlEncode(txtSearch.Text);
				// The values are URL-encoded and their single quotes escaped because they sit
				// inside a single-quoted JavaScript string. A missing ReadOnly becomes empty. Mode
				// is only HTML-encoded.
				string _txtSearch = Server.UrlEncode(txtName.Value).Replace("'", "\\'");
				string _readOnly = Server.UrlEncode(Request.QueryString["ReadOnly"] ?? string.Empty).Replace("'", "\\'");
				Page.ClientScript.RegisterClientScriptBlock(typeof(Page), "Script1", "<Script language=javascript>{window.top.frames['FRight'].navigate('SearchResults.aspx?Mode=" + _mode + "&ReadOnly=" + _readOnly + "&SearchStr=" + _txtSearch + "');}</Script>"); 
			}
		}

		protected override void OnInit(EventArgs e)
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
		/// <summary>
		/// This is a fixed English message, not looked up by culture.
		/// </summary>
		protected override void InitializePermissionViolationMessage()
		{
			PermissionViolationMessage="You don't have sufficient permissions to access organization structure."; 
		}
	}
}
