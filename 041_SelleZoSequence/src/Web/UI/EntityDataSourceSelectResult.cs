/*
 * Wraps a query result so that data-bound controls can read its columns and name, and can
 * enumerate its rows. As an ITypedList it answers column requests with the property descriptors of
 * the query's element type, and list-name requests with the query's local name. As an IEnumerable
 * it hands out a wrapping enumerator that stamps data-table rows with the element type as they are
 * read. This lets rows with dynamic properties describe themselves the same way the list does.
 */
using System.Collections;
using System.Collections.Generic;
using SelleZo.Sequence.Data.Modeling;
using SelleZo.Sequence.Linq;
using System.ComponentModel;

namespace SelleZo.Sequence.Web.UI
{
    internal class EntityDataSourceSelectResult : ITypedList, IEnumerable
    {
        string tableName;
        EntityType entityType;

        IEnumerable result;

        /// <summary>
        /// The name and element type are read from the query once, here; a null query throws a
        /// NullReferenceException at construction rather than at binding time.
        /// </summary>
        public EntityDataSourceSelectResult(IEnumerable result, EntityQuery queryType)
        {
            this.result = result;
            this.tableName = queryType.Name.LocalName;
            this.entityType = queryType.ElementType;
        }

        protected IEnumerable Result
        {
            get { return result; }
        }

        public PropertyDescriptorCollection GetItemProperties(PropertyDescriptor[] listAccessors)
        {
            // The list accessors are ignored, so every request, nested or not, gets the same
            // descriptors of the element type.
            return ((ICustomTypeDescriptor)entityType).GetProperties();
        }

        public string GetListName(PropertyDescriptor[] listAccessors)
        {
            return tableName;
        }

        public IEnumerator GetEnumerator()
        {
            // Each call takes a fresh enumerator from the wrapped result, so binding twice runs
            // through the underlying sequence twice.
            return new EntityDataSourceSelectResultEnumerator(result.GetEnumerator(), entityType);
        }

        private class EntityDataSourceSelectResultEnumerator : IEnumerator
        {
            private IEnumerator enumerator;
            private EntityType entityType;

            internal EntityDataSourceSelectResultEnumerator(IEnumerator enumerator, EntityType entityType)
            {
                this.enumerator = enumerator;
                this.entityType = entityType;
            }

            public object Current
            {
                get
                {
                    // The type is stamped on every read of Current, not once per MoveNext, and
                    // only for EntityDataRow items when the element type is a data table; any
                    // other item is returned untouched.
                    object current = enumerator.Current;
                    // Set the EntityType to the dynamic properties
                    if (current is EntityDataRow && entityType.IsDataTable)
                    {
                        ((EntityDataRow)current).EntityType = entityType;
                    }
                    return current;
                }
            }

            public bool MoveNext()
            {
                return enumerator.MoveNext();
            }

            public void Reset()
            {
                enumerator.Reset();
            }
        }
    }
}
