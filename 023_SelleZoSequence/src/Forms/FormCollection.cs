using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.Serialization;
using System.Security.Permissions;
using SelleZo.Sequence.Internal;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Forms
{
	/// <summary>
	/// Represents a strongly typed collection of forms that are owned by a workflow.
	/// </summary>
	[Serializable]
	public sealed class FormCollection : WorkflowElementCollection<Form>, IPersistedWorkflowElementCollection
	{
		/// <summary>
		/// Creates a form collection with the specified logical name and owner.
		/// </summary>
		/// <param name="qualifiedName">The qualified name of workflow element collection.</param>
		/// <param name="owner">The workflow that owns the collection.</param>
		public FormCollection(String qualifiedName, Workflow owner)
			: base(qualifiedName, owner)
		{
		}

		internal FormCollection(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}

		/// <summary>
		/// Returns null when no form has that id.
		/// </summary>
		public Form this[Guid formId]
		{
			get
			{
				FormInternalCollection forms = (FormInternalCollection)this.Items;
				return forms[formId];
			}
		}
		
		protected override ICollection<Form> CreateItemsCollection()
		{
			return new FormInternalCollection((Workflow)this.Owner);
		}

		/// <summary>
		/// Builds a fresh collection and fills it through the definition load service, which must
		/// be registered with the context's provider.
		/// </summary>
		protected override ICollection<Form> LoadPersistedItems()
		{
			ICollection<Form> collection = CreateItemsCollection();

			IWorkflowDefinitionLoadService service = this.Owner.Context.Provider.GetService<IWorkflowDefinitionLoadService>();
			service.LoadForms((Workflow)this.Owner, collection);

			return collection;
		}

		[Serializable]
		private class FormInternalCollection : Collection<Form>
		{
			private IDictionary<Guid, Form> idToFormMap;

			public FormInternalCollection(Workflow owner)
			{
				// The id map exists only in a definition context; in any other context, lookups
				// fall back to a linear scan. A collection being deserialized (cloned with a
				// diagram element into an edit context) has no owner yet and keeps no map either.
				if (owner?.Context is WorkflowDefinitionContext)
				{
					this.idToFormMap = new Dictionary<Guid, Form>();
				}
			}

			internal Form this[Guid id]
			{
				get
				{
					Form form = null;
					if (this.idToFormMap != null)
					{
						// A missing id leaves form as null.
						this.idToFormMap.TryGetValue(id, out form);
					}
					else
					{
						for (int i = 0; i < this.Count; i++)
						{
							Form item = this[i];
							if (item.Id == id)
							{
								form = item;
								break;
							}
						}
					}
					return form;
				}
			}

			protected override void InsertItem(int index, Form item)
			{
				base.InsertItem(index, item);
				UpdateMap(item);
			}

			/// <summary>
			/// The replaced form's id entry is removed before the new form is mapped.
			/// </summary>
			protected override void SetItem(int index, Form item)
			{
				Form oldItem = this[index];
				if (this.idToFormMap != null)
				{
					this.idToFormMap.Remove(oldItem.Id);
				}
				base.SetItem(index, item);
				UpdateMap(item);
			}

			protected override void RemoveItem(int index)
			{
				// The item is read before removal because the base call drops it from the list.
				Form item = this[index];
				if (this.idToFormMap != null)
				{
					this.idToFormMap.Remove(item.Id);
				}
				base.RemoveItem(index);
			}

			protected override void ClearItems()
			{
				base.ClearItems();
				if (this.idToFormMap != null)
				{
					this.idToFormMap.Clear();
				}
			}

			private void UpdateMap(Form item)
			{
				if (this.idToFormMap != null)
				{
					this.idToFormMap[item.Id] = item;
				}
			}
		}
	}
}
