/*
 * First wizard step: it collects a process name, alias and description and, on Next, creates a new
 * workflow through the design service. Page_Load wires the client-side handlers and, on first load
 * only, shows the language name of the current UI culture in WFLang. Both btnNext and
 * btnNextHelper post back to btnNext_Click. That handler rejects a name already used by a workflow
 * space, then builds a workflow with a Start and an End activity and one diagram element for each.
 * On success it registers a client call to onAddingWorkflowCompleted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using SelleZo.Sequence.Studio.BasePages;
using SelleZo.Sequence.Globalization;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence;
using SelleZo.Sequence.Diagrams;
using System.Security.Principal;
using SelleZo.Sequence.Design.Web;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Studio.Modules.WorkFlow.Wizard
{
	/// <summary>
	/// Summary description for Step1.
	/// </summary>
	public class Step1 : AdministrationSecuredPage
	{
		protected System.Web.UI.HtmlControls.HtmlForm Form1;
		protected System.Web.UI.HtmlControls.HtmlInputText WFLang;
		protected System.Web.UI.WebControls.TextBox processName;
		protected System.Web.UI.WebControls.TextBox processAlias;
		protected System.Web.UI.WebControls.TextBox description;
		protected System.Web.UI.WebControls.Button btnNext;
		protected System.Web.UI.HtmlControls.HtmlTableCell error_name;
		protected System.Web.UI.HtmlControls.HtmlTableCell error_alias;
		protected System.Web.UI.HtmlControls.HtmlTableCell error_desc;
		private string language;
		protected System.Web.UI.WebControls.Button btnNextHelper;
		private List<Guid> activities;

		protected void Page_Load(object sender, System.EventArgs e)
		{
			this.activities = new List<Guid>();
			language = GlobalizationInfo.Current.UICulture.Name;
			// If btnNext_onclick returns false in the browser, the postback is cancelled.
			this.btnNext.Attributes.Add("onclick","return btnNext_onclick()"); 
			processName.Attributes.Add("onkeydown","return processName_onkeydown()");
			if (!IsPostBack)
				FillFieldLng();
		
		}

		private void FillFieldLng()
		{
			string langName = this.AdministrationService.GetLanguageName(language);
			WFLang.Value = langName;
		}

		private void btnNext_Click(object sender, System.EventArgs e)
		{
			// Cleared first so a message from an earlier postback does not linger after a valid
			// submit.
			this.error_name.InnerText= "";
			if(this.DefinitionService != null)
			{
				// The comparison ignores case under the invariant culture, so "Order" and "ORDER"
				// count as the same name. On a match the handler stops early with the message in
				// error_name.
				bool nameExists = this.DefinitionService.WorkflowSpaces.FirstOrDefault(ws => string.Equals(ws.Name, this.processName.Text, StringComparison.InvariantCultureIgnoreCase)) != null;

				if (nameExists)
				{
					this.error_name.InnerText = "The name you have entered already exists. Please enter a different name.";
					return;
				}

				try
				{
					Workflow wf = new Workflow();
					wf.Name = processName.Text;
					wf.Alias = processAlias.Text;
					wf.Description = description.Text;
					StartEventActivity startActivity = new StartEventActivity();
					startActivity.Name = "Start";
					startActivity.Alias = "Start";
					EndEventActivity endActivity = new EndEventActivity();
					endActivity.Name = "End";
					endActivity.Alias = "End";
					endActivity.Description = "Process end point";
					ActivityWorkflowDiagramElement actStart = new ActivityWorkflowDiagramElement();
					ActivityWorkflowDiagramElement actEnd = new ActivityWorkflowDiagramElement();

					// Each diagram element is tied to its activity through ActivityRef.ToId set to
					// that activity's Id.
					actStart.ActivityRef.ToId = startActivity.Id;
					actEnd.ActivityRef.ToId = endActivity.Id;
					wf.Activities.Add(startActivity);
					wf.Activities.Add(endActivity);
					WorkflowDiagram diagram = new WorkflowDiagram();
					// The diagram is added to wf.Diagrams before wf.Diagram is used to hold the
					// elements.
					wf.Diagrams.Add(diagram);
					
					wf.Diagram.Elements.AddActivityDiagramElement(actStart);
					wf.Diagram.Elements.AddActivityDiagramElement(actEnd);

					this.DesignService.AddWorkflow(wf);

					Guid id = Guid.Empty;
					// The category link is made only when categoryId parses to a non-empty Guid.
					// Otherwise id stays Guid.Empty, and that value is still passed to the client
					// script.
					if (!string.IsNullOrEmpty(Request.QueryString["categoryId"]) 
						&& GuidUtil.TryParse(Request.QueryString["categoryId"], out id) 
						&& id != Guid.Empty)
						this.AdministrationService.AddWorkflowSpaceToCategory(wf.Space.Id, id);

					Page.ClientScript.RegisterStartupScript(typeof(Page), "onAddingWorkflowCompleted", string.Format("onAddingWorkflowCompleted(\"{0}\", \"{1}\");", wf.Id, id), true);
				}
				catch (System.ComponentModel.LicenseException ex)
				{
					// The license message is used as a format string, with "added" filling its {0}
					// placeholder.
					this.GetService<IUIService>().ShowError(string.Format(ex.Message, "added"));
				}
			}
		}

		#region Web Form Designer generated code
		/// <summary>
		/// InitializeComponent runs before base.OnInit, so both Click handlers are attached before
		/// postback events are raised.
		/// </summary>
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
			this.btnNext.Click += new System.EventHandler(this.btnNext_Click);
			this.btnNextHelper.Click +=new System.EventHandler(this.btnNext_Click);
		}
		#endregion
	}
}
