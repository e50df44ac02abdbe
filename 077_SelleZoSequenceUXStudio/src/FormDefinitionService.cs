/*
 * Exposes script-callable web methods that list, add and remove the views of a form definition
 * identified by a query string. Each method builds its own ServiceContainer holding the workflow
 * engine, plus a ComponentDesignerHost for that query, so no state is shared between calls.
 * Changes go through an edit context requested from the host: the template is changed,
 * SubmitChanges commits it, and a finally block disposes the context whether or not the commit
 * succeeded. Returned views are reduced to FormViewTemplateProxy objects carrying only Id and
 * Name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Script.Services;
using System.Web.Security;
using System.Web.Services;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Design.Web;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Forms.Design;
using System.ComponentModel.Design;
using SelleZo.Sequence.Forms.Core;

namespace SelleZo.Sequence.UXStudio
{
	[WebService(Namespace = "http://forms.example/sequence/2011/05/forms/design")]
	[WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
	[ScriptService]
	[GenerateScriptType(typeof(FormViewTemplateProxy), ScriptTypeId = "FormViewTemplate")]
	public class FormDefinitionService : System.Web.Services.WebService
	{
		private int UserId
		{
			get
			{
				var authenticatedUser = SelleZo.Sequence.Security.SecurityManager.CurrentAuthenticatedUser;
				if(authenticatedUser == null)
				{
					throw new UnauthorizedAccessException();
				}

				return authenticatedUser.UserId;
			}
		}

		[WebMethod(EnableSession = true)]
		public List<FormViewTemplateProxy> GetViews(string query)
		{
			var list = new List<FormViewTemplateProxy>();

			var services = new ServiceContainer();
			services.AddService(typeof(IWorkflowEngine), WorkflowRuntime.Engine);
			var host = new ComponentDesignerHost(HttpContext.Current, query, services);

			// The root component is only read here, so no edit context is requested.
			var designer = (SelleZo.Sequence.Forms.Core.IFormDefinition)host.RootComponent;
			list.AddRange(from v in designer.Template.Views
							  orderby v.Name
							  select new FormViewTemplateProxy() { Id = v.Id, Name = v.Name });

			return list;
		}

		[WebMethod(EnableSession = true)]
		public FormViewTemplateProxy AddDefaultView(string query)
		{
			// Uses the base name "DefaultView"; when views already exist, GetNewViewName gives it
			// a numeric suffix.
			return AddView(query, "DefaultView");
		}

		[WebMethod(EnableSession = true)]
		public FormViewTemplateProxy AddView(string query)
		{
			return AddView(query, "View");
		}

		[WebMethod(EnableSession = true)]
		public void RemoveView(string query, Guid id)
		{
			var services = new ServiceContainer();
			services.AddService(typeof(IWorkflowEngine), WorkflowRuntime.Engine);
			var host = new ComponentDesignerHost(HttpContext.Current, query, services);

			IComponentEditContext context = null;
			try
			{
				IFormDefinition root;
				context = host.RequestEditContext(out root);
				// Views are looked up by the Guid's string form. An unknown id yields null, and
				// the method then returns without submitting anything.
				var formTemplateView = root.Template.Views[id.ToString()];
				if(formTemplateView != null)
				{
					root.Template.Views.Remove(formTemplateView);
					context.SubmitChanges();
				}
			}
			finally
			{
				if(context != null)
				{
					context.Dispose();
				}
			}
		}

		private FormViewTemplateProxy AddView(string query, string viewName)
		{
			var services = new ServiceContainer();
			services.AddService(typeof(IWorkflowEngine), WorkflowRuntime.Engine);
			var host = new ComponentDesignerHost(HttpContext.Current, query, services);

			FormViewTemplate view = null;
			IComponentEditContext context = null;
			try
			{
				IFormDefinition root;
				context = host.RequestEditContext(out root);
				view = CreateFormTemplateView(root, viewName);
				root.Template.Views.Add(view);
				context.SubmitChanges();
			}
			finally
			{
				if(context != null)
				{
					context.Dispose();
				}
			}
			return view == null ? null : new FormViewTemplateProxy { Id = view.Id, Name = view.Name };
		}

		private FormViewTemplate CreateFormTemplateView(SelleZo.Sequence.Forms.Core.IFormDefinition form, string viewName)
		{
			// A new view starts as ASP.NET user-control markup containing only the Control
			// directive followed by blank lines.
			return new SelleZo.Sequence.Forms.Core.AspMarkupFormViewTemplate
			{
				Name = GetNewViewName(form, viewName),
				Markup = "<%@ Control %>\r\n\r\n"
			};
		}

		private string GetNewViewName(IFormDefinition form, string viewName)
		{
			// The first view gets the bare base name, e.g. "View".
			if(form.Template.Views.Count == 0)
			{
				return viewName;
			}

			// Takes the highest number that follows the base name in existing view names; the
			// prefix match ignores case, and names without a parsable numeric suffix count as 0.
			// With base "View" and views "View", "View2" and "Summary", the values are 0, 2 and 0,
			// so max is 2 and the result is "View3". When no name matches, the result is "View1".
			var max = form.Template.Views.Select(v =>
			{
				int i;
				return string.IsNullOrEmpty(v.Name)
			   || !v.Name.StartsWith(viewName, StringComparison.InvariantCultureIgnoreCase)
			   || !int.TryParse(v.Name.Substring(viewName.Length), out i) ? 0 : i;
			}).Max();

			return string.Format(System.Globalization.CultureInfo.InvariantCulture, viewName + "{0}", ++max);
		}
	}
}
