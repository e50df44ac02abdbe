using System;
using System.Collections.Generic;
using SelleZo.Sequence.Forms;
using SelleZo.Sequence.Internal;
using SelleZo.Sequence.Providers;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Runtime
{
	/// <summary>
	/// The engine's read-only view of the stored standalone forms (forms that belong to no
	/// workflow). A form is read from the definition data provider of the "persistence" section
	/// when first asked for, as the type the caller names, and kept; its fields load through the
	/// definition service. A form saved through the form design service is read again.
	/// </summary>
	public sealed class FormDefinitionService : WorkflowEngineService, IFormDefinitionService, IFormDefinitionCacheService
	{
		readonly Dictionary<Guid, StandaloneForm> forms = new Dictionary<Guid, StandaloneForm>();

		protected internal override void OnStopped()
		{
			lock (this.forms)
			{
				this.forms.Clear();
			}

			base.OnStopped();
		}

		public StandaloneForm GetForm(Guid formId, Type formType)
		{
			StandaloneForm form;
			if (!TryGetForm(formId, formType, out form))
			{
				throw ThrowUtil.ItemDoesNotExist(formId);
			}
			return form;
		}

		public bool TryGetForm(Guid formId, Type formType, out StandaloneForm form)
		{
			Guard.ArgumentNotNull("formType", formType);

			lock (this.forms)
			{
				if (this.forms.TryGetValue(formId, out form) && formType.IsInstanceOfType(form))
				{
					return true;
				}

				WorkflowDefinitionService definitions = Engine.GetServiceWithCheck<IWorkflowDefinitionService>() as WorkflowDefinitionService;
				if (definitions == null)
				{
					throw ThrowUtil.WorkflowDefinitionServiceRequired();
				}

				IPersistedPropertyBag bag;
				using (IWorkflowDefinitionDataContext dataContext = Engine.GetDataProviderWithCheck<IWorkflowDefinitionDataProvider>().CreateContext())
				{
					bag = dataContext.GetStandaloneForm(formId);
				}

				if (bag == null)
				{
					form = null;
					return false;
				}

				form = definitions.Factory.CreateStandaloneForm(bag, formType, definitions.Context, true);
				this.forms[formId] = form;
				return true;
			}
		}

		public T GetForm<T>(Guid formId) where T : StandaloneForm, new()
		{
			return (T)GetForm(formId, typeof(T));
		}

		public bool TryGetForm<T>(Guid workflowId, out T workflow) where T : StandaloneForm, new()
		{
			StandaloneForm form;
			bool found = TryGetForm(workflowId, typeof(T), out form);
			workflow = (T)form;
			return found;
		}

		/// <summary>
		/// Drops the kept copy of a standalone form (or of the form of a field) that was saved.
		/// </summary>
		internal void OnWorkflowElementChanged(WorkflowElement workflowElement)
		{
			Form form = workflowElement as Form ?? (workflowElement is FormField ? ((FormField)workflowElement).Form : null);
			if (form is StandaloneForm)
			{
				lock (this.forms)
				{
					this.forms.Remove(form.Id);
				}
			}
		}
	}

	/// <summary>
	/// The engine's design-time service for standalone forms: adds, deletes and edits them through
	/// the edit contexts of the workflow design service.
	/// </summary>
	public sealed class FormDesignService : WorkflowEngineService, IFormDesignService
	{
		IFormDefinitionService Definitions
		{
			get { return Engine.GetServiceWithCheck<IFormDefinitionService>(); }
		}

		IWorkflowEditContextProvider EditContextProvider
		{
			get { return (IWorkflowEditContextProvider)Engine.GetServiceWithCheck<IWorkflowDesignService>(); }
		}

		public T GetForm<T>(Guid formId) where T : StandaloneForm, new()
		{
			return Definitions.GetForm<T>(formId);
		}

		public bool TryGetForm<T>(Guid formId, out T form) where T : StandaloneForm, new()
		{
			return Definitions.TryGetForm<T>(formId, out form);
		}

		public void AddForm<T>(T form) where T : StandaloneForm, new()
		{
			Guard.ArgumentNotNull("form", form);

			using (WorkflowEditContext context = EditContextProvider.CreateEditContext(form, WorkflowElementChangeAction.Add))
			{
				context.SubmitChanges(WorkflowEditContextSubmitOptions.All);
			}
		}

		public void DeleteForm<T>(T form) where T : StandaloneForm, new()
		{
			Guard.ArgumentNotNull("form", form);

			using (WorkflowEditContext context = EditContextProvider.CreateEditContext(form, WorkflowElementChangeAction.Delete))
			{
				context.SubmitChanges(WorkflowEditContextSubmitOptions.DefinitionOnly);
			}
		}

		public IFormEditContext<T> RequestEditContext<T>(T form) where T : StandaloneForm, new()
		{
			return new FormEditContext<T>(EditContextProvider.CreateEditContext(form, WorkflowElementChangeAction.Modify));
		}

		public IFormEditContext<T> RequestEditContext<T>(FormField field) where T : StandaloneForm, new()
		{
			return new FormEditContext<T>(EditContextProvider.CreateEditContext(field, WorkflowElementChangeAction.Modify));
		}
	}
}
