/*
 * Ribbon for the form designer that fills a drop-down with the form's views, points the designer's
 * document window at the chosen view, and writes global script variables for client code. On the
 * first request it selects and navigates to the view named by the viewName query value, or
 * "DefaultView"; postbacks keep the existing list. The script variables carry the view-designer
 * base URL, the component query, the workflowId query value and the edit-permission flag. All of
 * this requires the page to be a ComponentWindow of IFormDefinition; on any other page the ribbon
 * skips it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Design.Security.AccessControl;
using SelleZo.Sequence.Design.Web;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Design.Web.UI.Common.UserControls;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.Design.Web.UI.WebParts;
using SelleZo.Sequence.Forms.Core;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Security.AccessControl;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Web.Utility;

namespace SelleZo.Sequence.UXStudio
{
	public partial class FormRibbon : Ribbon
	{
		protected global::System.Web.UI.HtmlControls.HtmlGenericControl RibbonHeader;
		protected global::System.Web.UI.HtmlControls.HtmlGenericControl RibbonEnvironment;
		protected global::SelleZo.Sequence.Design.Web.UI.WebControls.HelpLinkButton helpLinkButton;
		protected global::System.Web.UI.WebControls.PlaceHolder MultiViewPlaceHolder;
		protected global::System.Web.UI.WebControls.DropDownList TemplateViewsDropDownList;

		private ComponentWindow<IFormDefinition> WindowPage
		{
			get { return Page as ComponentWindow<IFormDefinition>; }
		}

		protected override void OnPreRender(EventArgs e)
		{
			if(!IsPostBack)
			{
				if(!string.IsNullOrEmpty(Request.QueryString["viewName"]))
				{
					BindTemplateViewsDropDownList(Request.QueryString["viewName"]);
				}
				else
				{
					BindTemplateViewsDropDownList("DefaultView");
				}
			}

			var window = WindowPage;
			if(window != null)
			{
				string url = Page.ResolveUrl("~/Web/UI/UXStudio/Views/Default.aspx") + "?" + window.Host.RootComponentQuery;

				this.RegisterControlOnClient(TemplateViewsDropDownList);

				// The permission flag reaches the client as the JavaScript string "true" or
				// "false", not a boolean, because it passes through EncloseJsValueString.
				Page.ClientScript.RegisterStartupScript(typeof(System.Web.UI.Page), "FormPageGlobalVariables",
@"
var dteBaseUrl = " + JsUtil.EncloseJsValueString(url) + @";
var dteBaseQuery = " + JsUtil.EncloseJsValueString(window.Host.ComponentQuery) + @";
var workflowId = " + JsUtil.EncloseJsValueString(window.Request.QueryString["workflowId"]) + @";
var haveDesignTimeEditPermission = " + JsUtil.EncloseJsValueString(HaveDesignTimeEditPermission.ToString().ToLower()) + @";
", true);
			}
			base.OnPreRender(e);
		}

		private bool HaveDesignTimeEditPermission
		{
			get
			{
				Guid workflowId;
				// Returns false when workflowId is missing or not a Guid. Otherwise the result is
				// whether the design service grants the Edit action for the workflow's space.
				if(Guid.TryParse(Page.Request.QueryString["workflowId"], out workflowId))
				{
					var ws = SequencePage.Engine.GetServiceWithCheck<IWorkflowDesignService>();
					var wf = ws.GetWorkflow(workflowId);
					return ws.CheckDesignTimePermissions(wf.Space, WorkflowDesignTimeAuthorizedActions.Edit);
				}
				return false;
			}
		}

		private void BindTemplateViewsDropDownList(string viewName)
		{
			var window = WindowPage;
			if(window != null)
			{
				var template = window.Component.Template;
				if(template != null)
				{
					// Unnamed views are listed as "(no name)". Items are sorted by display text,
					// and each carries the view Id as its value.
					var list = (from t in template.Views
								select new ListItem(string.IsNullOrEmpty(t.Name) ? "(no name)" : t.Name, t.Id.ToString()) into l
								orderby l.Text
								select l)
					   .ToList();

					if(list.Count > 0)
					{
						// Matches the display text exactly, case included; with no match, the
						// first item in sorted order is selected.
						var index = list.FindIndex(l => l.Text == viewName);
						if(index == -1)
						{
							index = 0;
						}

						TemplateViewsDropDownList.Items.AddRange(list.ToArray());
						TemplateViewsDropDownList.SelectedIndex = index;
						NavigateToTemplateView(list[index].Value);
					}
				}
			}
		}

		private void NavigateToTemplateView(string id)
		{
			var window = WindowPage;
			if(window != null)
			{
				// The view is addressed through the property parameter as
				// FormTemplate.Views["<id>"]. Query keys beginning with "__" are copied over from
				// the current request.
				string url = window.ResolveUrl("~/Web/UI/UXStudio/Views/Default.aspx") + "?" + window.Host.RootComponentQuery + "&property=FormTemplate.Views[\"" + id + "\"]";

				foreach(string key in window.Request.QueryString.Keys)
				{
					if(key.StartsWith("__"))
					{
						url += "&" + key + "=" + window.Request.QueryString[key];
					}
				}

				window.WindowView.Window.Url = url;
			}
		}
	}
}
