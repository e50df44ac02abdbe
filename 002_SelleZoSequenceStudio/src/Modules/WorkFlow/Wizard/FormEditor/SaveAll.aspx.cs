/*
 * Saves a form activity's general properties from posted values, then tells the calling window to
 * refresh or close. Only a WorkflowFormDesigner whose activity is a FormActivity triggers the
 * save. The activity is edited through the workflow design service's edit context, validated and
 * submitted, and its activity type id is emitted for client script. A failed save becomes a
 * browser alert listing every nested exception message.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Design.Web.UI.Forms;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.Web.Utility;

namespace SelleZo.Sequence.Studio.Modules.WorkFlow.Wizard.FormEditor
{
	/// <summary>
	/// Summary description for SaveAll.
	/// </summary>
	public class SaveAll : FormPage
	{
		protected System.Web.UI.HtmlControls.HtmlForm Form1;

		protected void Page_Load(object sender, System.EventArgs e)
		{
			if(this.FormDesigner is SelleZo.Sequence.Design.Web.UI.Forms.WorkflowFormDesigner)
			{
				FormActivity fa = ((SelleZo.Sequence.Design.Web.UI.Forms.WorkflowFormDesigner)this.FormDesigner).Activity as FormActivity;
				if(fa != null)
					SaveDataOfActivity(fa);
			}
			
			// The refresh or close script is registered whether the save ran, succeeded or failed.
			// Apply=1 keeps the window open and refreshes it.
			if(Request.QueryString["Apply"]=="1")
			{
				Page.ClientScript.RegisterClientScriptBlock(typeof(Page), "refresh",
					@"<script type=""text/javascript"">RefreshWindow();</script>") ;
			}
			else
			{
				Page.ClientScript.RegisterClientScriptBlock(typeof(Page), "close",
					@"<script type=""text/javascript"">CloseWindow();</script>") ;
			}
		}

		private void SaveDataOfActivity(FormActivity activity)
		{
			IWorkflowDesignService desginSrv = Global.Engine.GetServiceWithCheck<IWorkflowDesignService>();

			try
			{
				using (WorkflowEditContext ctx = desginSrv.RequestEditContext(activity)) 
				{
					// Edits go to the context's root element, not to the activity passed in. The
					// variable is reassigned so the later lines use that element.
					activity = (FormActivity)ctx.RootWorkflowElement;
					activity.Name = Request.Form["txtName"];
					activity.Alias = Request.Form["txtAlias"];
					activity.Description = Request.Form["txtDescription"];
					DbTableDataSourceDefinition dbdsd = activity.DataSource as DbTableDataSourceDefinition;
					// Only a DbTableDataSourceDefinition has a table name to set.
					if (dbdsd != null)
						dbdsd.TableName = Request.Form["DataTbl"];
					TaskActivity ta = activity as TaskActivity;
					if (ta != null)
						ta.Instancing = Util.NVL(Request.Form["SelInstancing"], TaskActivityInstancing.SingleInstancing);
					ctx.Validate();
					WorkflowEditContextSubmitOptions options = WorkflowEditContextSubmitOptions.All;
					// All changes are submitted only when a data source exists and uses the
					// default connection; otherwise only the definition is submitted.
					if (activity.DataSource == null || !activity.DataSource.UseDefaultConnection)
					{
						options = WorkflowEditContextSubmitOptions.DefinitionOnly;
					}
					ctx.SubmitChanges(options, 180);
				}

				Guid activityTypeId = WfUtil.GetActivityTypeId(activity);
				Page.ClientScript.RegisterClientScriptBlock(typeof(Page), "ActivityTypeDef", @"<script type=""text/javascript"">
<!--
	var activityType = '"+activityTypeId+@"';
//-->
</script>
");
			}
			catch(Exception ex)
			{
				string errorMsg = GetExceptionMessage(ex);
				Page.ClientScript.RegisterClientScriptBlock(typeof(Page), "error message", string.Format("alert({0});", JsUtil.EncloseJsValueString(errorMsg)), true);
			}
		}

		/// <summary>
		/// Joins the message chain with newlines by recursing into InnerException until it is null.
		/// For example, an outer "A" wrapping "B" gives "A", a newline, then "B".
		/// </summary>
		private string GetExceptionMessage(System.Exception ex)
		{
			if (ex.InnerException == null)
				return ex.Message;

			return string.Format("{0}{1}{2}", ex.Message, Environment.NewLine, GetExceptionMessage(ex.InnerException));
		}
	}
}
