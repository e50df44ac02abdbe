/*
 * Edits a SharePoint connection through an SPConnectionEditor. The master's Update button is
 * disabled from the server on every request. After each asynchronous postback, a script switches
 * it on or off according to the editor's IsValid. The connection is fetched by Id on the first
 * request, and a valid Update click saves it and redirects to the data view.
 */
using SelleZo.Sequence.Design.Web;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.SharePointConnector;
using SelleZo.Sequence.SharePointConnector.Design.Web.UI;
using System;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace SelleZo.Sequence.Studio.Tables
{
    [System.CLSCompliant(false)]
	public class UpdateSharePointConnection : BasePages.TableUpdateBasePage
	{
        protected System.Web.UI.WebControls.Label lblTableName;
        protected SPConnectionEditor SPConnectionEditorControl;

        public new TableUpdatePage Master => (TableUpdatePage)base.Master;

        private SPConnectionEditor SPConnectionEditor
        {
            get
            {
                return SPConnectionEditorControl;
            }
        }

        protected void Page_Load(object sender, System.EventArgs e)
        {
            if (!IsPostBack)
            {
                SetTitles();
                RegisterJavascriptVariables();
            }
            // This runs on each request from the server side. The script registered in OnPreRender
            // sets the button's state in the browser after async postbacks.
            Master.UpdateButtonEnabled = false;
            Master.UpdateButtonClick += new System.EventHandler<System.EventArgs>(Master_UpdateButtonClick);
        }

        protected override void SetTitles()
        {
            lblTableName.Text = string.Format("{0}: {1}", Resources.RsFieldLabels.UpdateTable, Resources.RsTableNames.SharePointConnections);
        }
        protected override void OnPreRender(System.EventArgs e)
        {
            if (!Page.IsPostBack)
            {
                var connection = SPConnectionDefinition.GetConnection(Id, this);
                if (connection != null)
                {
                    SPConnectionEditor.Connection = connection.Clone();
                }
            }
            var scriptManager = ScriptManager.GetCurrent(Page);
            if (scriptManager.IsInAsyncPostBack)
            {
                // When the editor is valid, the script sets the button's disabled property to an
                // empty string, which the browser treats as false. Otherwise it sets "disabled",
                // which counts as true. Example: an invalid editor yields disabled="disabled", so
                // the button stays off.
                ScriptManager.RegisterStartupScript(Page, typeof(Page), "DisableOK", "document.getElementById(\"" + Master.FindControl("btnUpdate").ClientID + "\").disabled=\"" + (SPConnectionEditorControl.IsValid ? "" : "disabled") + "\";", true);
            }
            base.OnPreRender(e);
            
        }
        
        private void Master_UpdateButtonClick(object sender, System.EventArgs e)
		{
			if (!Page.IsValid)
				return;

			try
			{
				// Save failures are shown through the IUIService and the page stays open.
				SPConnectionEditor.Save();
				RedirectDataViewPage();
			}
			catch(System.Exception ex)
			{
				var uiService = GetService<IUIService>();
				uiService.ShowError(ex);
			}
        }
    }
}
