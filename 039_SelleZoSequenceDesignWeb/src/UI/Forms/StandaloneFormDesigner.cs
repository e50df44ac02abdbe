/*
 * Form designer for standalone forms of type T, loading them and opening edit contexts through
 * IFormDesignService. Both edit-context requests wrap the service's typed IFormEditContext<T> in a
 * private adapter, so callers see one object exposing both the form and field edit interfaces.
 * Validate, SubmitChanges and Dispose pass straight through to that inner context.
 */
namespace SelleZo.Sequence.Design.Web.UI.Forms
{
	using System;
	using SelleZo.Sequence.Runtime;
	using SelleZo.Sequence.Forms;

	public abstract class StandaloneFormDesigner<T>: FormDesigner where T : StandaloneForm, new()
	{
		public StandaloneFormDesigner(FormPage page)
		: base(page)
		{
		}

		public StandaloneFormDesigner(FormFieldPage page)
		: base(page)
		{
		}

		public override IFormEditContext RequestEditContext()
		{
			return new StandaloneFormEditContext(CreateEditContext(Form));
		}

		public override IFormFieldEditContext RequestFieldEditContext(FormField field)
		{
			return new StandaloneFormEditContext(CreateEditContext(field));
		}

		protected override Form LoadFormCore()
		{
			// Returns null when FormId is Guid.Empty, so no service call is made without an id.
			Form sqForm = null;
			if (FormId != Guid.Empty)
			{
				var designService = GetService<IFormDesignService>();
				sqForm = designService.GetForm<T>(FormId);
			}
			return sqForm;
		}

		private IFormEditContext<T> CreateEditContext(WorkflowElement workflowElement)
		{
			var designService = GetService<IFormDesignService>();

			// A T element gets the form overload; anything else is cast to FormField for the field
			// overload.
			if (workflowElement is T)
			{
				return designService.RequestEditContext<T>((T)workflowElement);
			}

			return designService.RequestEditContext<T>((FormField)workflowElement);
		}

		private class StandaloneFormEditContext : IFormEditContext, IFormFieldEditContext
		{
			private global::SelleZo.Sequence.Runtime.IFormEditContext<T> ctx;


			/// <summary>
			/// Owns the inner context: disposing this wrapper disposes it.
			/// </summary>
			internal StandaloneFormEditContext(global::SelleZo.Sequence.Runtime.IFormEditContext<T> ctx)
			{
				this.ctx = ctx;
			}


			SelleZo.Sequence.Forms.Form IFormEditContext.Form
			{
				get { return ctx.Form; }
			}


			SelleZo.Sequence.Forms.FormField IFormFieldEditContext.Field
			{
				get { return ctx.Field; }
			}

			public void Validate()
			{
				ctx.Validate();
			}

			public void SubmitChanges()
			{
				ctx.SubmitChanges();
			}

			public void Dispose()
			{
				ctx.Dispose();
			}
		}
	}
}
