/*
 * Holds a form's fields and, when the form's context is a WorkflowDefinitionContext, keeps a
 * Guid-to-field dictionary beside the list so that lookups by Id skip the scan. The private inner
 * collection overrides the insert, replace, remove and clear hooks of Collection<T> to keep that
 * dictionary in step with the list. The outer collection creates the inner one through
 * CreateItemsCollection. LoadPersistedItems builds a fresh inner collection and has the workflow
 * definition load service fill it for the owning form.
 */
using System;
using System.Collections.Generic;
using SelleZo.Sequence.Runtime;
using System.Runtime.Serialization;
using System.Collections.ObjectModel;
using SelleZo.Sequence.Internal;
using SelleZo.Sequence.ComponentModel;

namespace SelleZo.Sequence.Forms
{
    [Serializable]
    public sealed class FormFieldCollection : WorkflowElementCollection<FormField>, IPersistedWorkflowElementCollection
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FormFieldCollection" /> class.
        /// </summary>
        /// <param name="qualifiedName">The qualified name.</param>
        /// <param name="owner">The owner.</param>
        public FormFieldCollection(string qualifiedName, Form owner) : base(qualifiedName, owner) { }
        
        [Serializable]
        private class FormFieldInternalCollection : Collection<FormField>
        {
            private IDictionary<Guid, FormField> idToFormFieldMap;

            public FormFieldInternalCollection(Form owner)
            {
                // The dictionary is built only for definition contexts; in any other context it
                // stays null and every helper below works on the list alone.
                if (owner.Context is WorkflowDefinitionContext)
                {
                    idToFormFieldMap = new Dictionary<Guid, FormField>();
                }
            }

            internal FormField this[Guid id]
            {
                get
                {
                    FormField result = null;

                    if (idToFormFieldMap != null)
                    {
                        idToFormFieldMap.TryGetValue(id, out result);
                    }
                    else
                    {
                        // Without the dictionary, a linear scan returns the first field whose Id
                        // matches, or null when none does.
                        for (int i = 0; i < Count; i++)
                        {
                            FormField field = this[i];
                            if (field.Id == id)
                            {
                                result = field;
                                break;
                            }
                        }
                    }

                    return result;
                }
            }

            protected override void InsertItem(int index, FormField item)
            {
                base.InsertItem(index, item);

                // The list is updated before the dictionary; if the Id is already present, its
                // entry is overwritten to point at the new item.
                UpdateMap(item);
            }

            protected override void SetItem(int index, FormField item)
            {
                base.SetItem(index, item);

                UpdateMap(item);
            }

            protected override void RemoveItem(int index)
            {
                // The item is read before the base removal so that its Id is still at hand for
                // removing the dictionary entry.
                var item = this[index];

                if (idToFormFieldMap != null)
                {
                    idToFormFieldMap.Remove(item.Id);
                }

                base.RemoveItem(index);
            }

            protected override void ClearItems()
            {
                base.ClearItems();

                if (idToFormFieldMap != null)
                {
                    idToFormFieldMap.Clear();
                }
            }

            private void UpdateMap(FormField item)
            {
                if (idToFormFieldMap != null)
                {
                    idToFormFieldMap[item.Id] = item;
                }
            }
        }

        internal FormFieldCollection(SerializationInfo info, StreamingContext context) : base(info, context) { }

        /// <summary>
        /// The owner is cast to Form because the inner collection needs its Context to decide
        /// whether to build the dictionary.
        /// </summary>
        protected override ICollection<FormField> CreateItemsCollection()
        {
            return new FormFieldInternalCollection((Form)Owner);
        }

        /// <summary>
        /// When overriden in derived classes, the implementation is responsible
        /// for creating the item collection and populating it with already persisted
        /// form fields.
        /// </summary>
        /// <returns>The item collection loaded with persisted items (possibly empty).</returns>
        protected override ICollection<FormField> LoadPersistedItems()
        {
            var result = CreateItemsCollection();

            // Load all fields for current form
            var service = Owner.Context.Provider.GetService<IWorkflowDefinitionLoadService>();
            // Fields are loaded into the fresh collection, so any added through Add pass through
            // InsertItem and are indexed when the dictionary exists.
            service.LoadFormFields((Form)Owner, result);

            return result;
        }
    }
}
