/*
 * Provides the code-behind for a form that adds a SharePoint connection edited through an
 * SPConnectionEditor control. The master's add button is disabled on every request. During
 * asynchronous postbacks a startup script then turns it on or off to match the editor's IsValid. A
 * click on a valid page has the editor save itself and redirects to the data view, with other
 * errors shown through IUIService.
 */
using System;
using System.Web.UI;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.SharePointConnector.Design.Web.UI;
using SelleZo.Sequence.Studio.BasePages;
using SelleZo.Sequence.Studio.Resources;
using SelleZo.Sequence.Design.Web;
using WebControls = System.Web.UI.WebControls;

namespace SelleZo.Sequence.Studio.Tables
{
    [System.CLSCompliant(false)]
   public class AddSharePointConnection : TableAddBasePage
   {
       #region Web Controls declarations

       protected WebControls.Label lblTableName;
       protected SPConnectionEditor SPConnectionEditorControl;

       #endregion

       #region Private Properties

       private SPConnectionEditor SPConnectionEditor
       {
           get { return this.SPConnectionEditorControl; }
       }

       #endregion Properties

       #region Events Handling
       // Public properties

       public TableAddPage Master { get { return (TableAddPage)Page.Master; } }

       protected override void OnInit(EventArgs e)
       {
           base.OnInit(e);
           // Builds the child controls during init, so the editor exists before load and before
           // postback data and events reach it.
           this.EnsureChildControls();
       }

       protected void Page_Load(object sender, EventArgs e)
       {
           if (!IsPostBack)
           {
               SetTitles();

               RegisterJavascriptVariables();
           }

           // Set on each request; only the script registered in OnPreRender enables the button
           // again, and only in the browser.
           this.Master.AddButtonEnabled = false;
           Master.AddButtonClick += this.Master_AddButtonClick;
       }

       protected override void SetTitles()
       {
           lblTableName.Text = string.Format("{0}: {1}",
                RsFieldLabels.AddRecordTo, RsTableNames.SharePointConnections);
       }

       private void Master_AddButtonClick(object sender, EventArgs e)
       {
           if (!Page.IsValid) return;
           try
           {
               this.SPConnectionEditor.Save();
               RedirectDataViewPage();
           }
           catch (System.Threading.ThreadAbortException)
           {
               // Page move has been aborted for some reason.
           }
           catch (Exception ex)
           {
               IUIService uiService = this.GetService<IUIService>();
               uiService.ShowError(ex);
           }
       }
       #endregion

       protected override void OnPreRender(EventArgs e)
       {
           var scriptManager = ScriptManager.GetCurrent(this.Page);
           if (scriptManager.IsInAsyncPostBack)
           {
               // The script sets the button's disabled attribute to an empty string when the
               // editor is valid and to "disabled" otherwise, so each asynchronous postback
               // re-evaluates the button.
               ScriptManager.RegisterStartupScript(this, typeof(Page), "DisableOK", "document.getElementById(\"" + this.Master.FindControl("btnAdd").ClientID + "\").disabled=\"" + (this.SPConnectionEditorControl.IsValid ? "" : "disabled") + "\";", true);
           }

           base.OnPreRender(e);
       }
   }
}
