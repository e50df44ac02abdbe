/*
 * Window view for a form definition that, on every load, gives a form with no views a first view
 * named "DefaultView" holding empty user-control markup. The view is added through an edit context
 * requested from the host and committed with SubmitChanges. A failure is reported through
 * IUIService rather than thrown, and the context is disposed in all cases.
 */
using System;
using SelleZo.Rad.Web.UI;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Design.Web;
using SelleZo.Sequence.Design.Web.UI;
using Shell = SelleZo.Sequence.Design.Web.UI.Shell;
using SelleZo.Sequence.Web.Utility;
using SelleZo.Sequence.Forms.Core;

namespace SelleZo.Sequence.UXStudio
{
	public class FormDefinitionWindowView : ComponentDesignerWindowView<IFormDefinition>
	{
		protected global::SelleZo.Sequence.Design.Web.UI.Shell.ApplicationWindow ApplicationWindow;
		protected global::SelleZo.Sequence.Design.Web.UI.Shell.DocumentWindow DocumentWindow1;

		public override Shell.ApplicationWindow Window
		{
			get { return ApplicationWindow; }
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			if(Component != null)
			{
				// Runs only while the template has no views, so once a view exists, later loads
				// add nothing.
				if(Component.Template.Views.Count == 0)
				{
					AddDefaultFormTemplateView();
				}
			}
		}

		private FormViewTemplate AddDefaultFormTemplateView()
		{
			FormViewTemplate view = null;
			IComponentEditContext ctx = null;
			try
			{
				SelleZo.Sequence.Forms.Core.IFormDefinition form;
				ctx = Host.RequestEditContext(out form);
				view = CreateFormTemplateView("DefaultView");

				form.Template.Views.Add(view);
				ctx.SubmitChanges();
			}
			catch(Exception e)
			{
				GetService<IUIService>().ShowError("Unable to create a default form view '{0}'.\n" + e.Message);
			}
			finally
			{
				if(ctx != null)
				{
					ctx.Dispose();
				}
			}
			return view;
		}

		private FormViewTemplate CreateFormTemplateView(string viewName)
		{
			return new SelleZo.Sequence.Forms.Core.AspMarkupFormViewTemplate
			{
				Name = viewName,
				Markup = "<%@ Control %>\r\n\r\n"
			};
		}
	}
}
