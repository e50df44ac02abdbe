/*
 * Page bases that give form designer pages a FormDesigner and publish it through the designer
 * host. OnHostCreated registers the designer as both FormDesigner and IFormLoaderService, and the
 * non-generic FormPage then loads its form through that loader. Each render, except on action
 * pages, writes the designer's client variables into a script block.
 */
namespace SelleZo.Sequence.Design.Web.UI.Forms
{
	using System;
	using System.Text;
	using SelleZo.Sequence.Runtime;

	public abstract class FormPage : FormPage<SelleZo.Sequence.Forms.Form>
	{
		internal override FormDesigner CreateDesigner()
		{
			return FormDesignerFactoryProvider.Create(this);
		}

		/// <summary>
		/// Needs OnHostCreated to have registered the designer as IFormLoaderService first, or the
		/// lookup has no loader to call.
		/// </summary>
		protected sealed override SelleZo.Sequence.Forms.Form GetWorkflowElement(IWorkflowDesignService service)
		{
			return Host.GetService<IFormLoaderService>().LoadForm();
		}
	}

	public abstract class FormPage<T> : WorkflowElementPage<T> where T : WorkflowElement
	{
		protected FormPage()
		{
		}

		protected FormDesigner FormDesigner
		{
			// When no designer is registered, CreateDesigner runs again on every read, so callers
			// get a new instance each time until OnHostCreated registers one.
			get
			{
				var formDesigner = Host.GetService<FormDesigner>();

				if (formDesigner == null)
				{
					formDesigner = CreateDesigner();
				}

				return formDesigner;
			}
		}

		protected virtual bool IsActionPage
		{
			get { return false; }
		}

		internal abstract FormDesigner CreateDesigner();


		internal override void OnHostCreated()
		{
			var formDesigner = FormDesigner;
			if (formDesigner != null)
			{
				Host.AddService(typeof(FormDesigner), formDesigner);
				Host.AddService(typeof(IFormLoaderService), formDesigner);
			}
		}

		protected override void OnPreRender(EventArgs e)
		{
			if (!IsActionPage)
			{
				// The block is registered under the key "ClientVariables", so it appears once per
				// page even if several calls register it.
				var scriptBuilder = new StringBuilder();
				FormDesigner.RegisterClientVariables(scriptBuilder);
				ClientScript.RegisterClientScriptBlock(typeof(System.Web.UI.Page), "ClientVariables", scriptBuilder.ToString(), true);
			}

			base.OnPreRender(e);
		}
	}
}
