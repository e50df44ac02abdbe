/*
 * Wraps an EntityQueryViewData<T> as a read-only, sortable data-binding list. The indexer, Count,
 * enumeration and property lookups all read through the ViewData property, which first performs
 * any pending re-sort. Sorting enters through SortExpression, IBindingList.ApplySort or
 * IBindingListView.ApplySort. Each of these ends in the private
 * ApplySort(ListSortDescriptionCollection), which stores the terms, marks the sort as changed and
 * raises a ListChanged Reset, so the re-sort happens on the next read. Editing, searching,
 * filtering and indexing members throw NotSupportedException.
 */
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Diagnostics;
using SelleZo.Sequence.Expressions;
using SelleZo.Sequence.Expressions.Compilation;
using SelleZo.Sequence.Expressions.Configuration;
using SelleZo.Sequence.Utility;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Text;

namespace SelleZo.Sequence.Linq
{
    /// <summary>
    /// Utility class to present query results as a list and provide additional query functionality.
    /// </summary>
    [WebDebuggerVisualizer("SelleZo.Sequence.Extensions.DebuggerVisualizers.Web.UI.Data.EntityDataModelViewDebuggerVisualizer, SelleZo.Sequence.Extensions.DebuggerVisualizers.Web, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1", Description = "Query Visualizer")]
    [Designer("SelleZo.Sequence.Design.Expressions.EntityQueryViewExpressionTreeDesigner, SelleZo.Sequence.Extensions.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1", "SelleZo.Sequence.Design.Expressions.IExpressionTreeDesigner, SelleZo.Sequence.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1")]
    [ExpressionDefaultMember("AsEnumerable")]
    [DebuggerTypeProxy(typeof(EntityQueryViewDebugView<>))]
    public class EntityQueryView<T> : IEntityQueryView<T>
    {
        /// <summary>
        /// Set by ApplySort and cleared by the ViewData getter; while it is true, viewData still
        /// holds the order from before the last sort change.
        /// </summary>
        private bool isSortChanged;
        /// <summary>
        /// Holds the handlers added through the explicit IBindingList.ListChanged event; it is null
        /// when none are attached.
        /// </summary>
        private ListChangedEventHandler listChanged;
        /// <summary>
        /// Holds the current sort terms in priority order. This class replaces the collection as a
        /// whole on each sort change and never edits it in place, so another view sharing the
        /// reference is not affected by later sorts here.
        /// </summary>
        private ListSortDescriptionCollection sortDescriptions;
        private IDictionary<string, object> parameters;
        /// <summary>
        /// The data currently served; the ViewData getter swaps it for a re-sorted instance.
        /// </summary>
        private EntityQueryViewData<T> viewData;

        /// <summary>
        /// Starts unsorted with an empty collection, so SortExpression reads as an empty string and
        /// IsSorted as false.
        /// </summary>
        internal EntityQueryView(EntityQueryViewData<T> query)
        {
            this.viewData = query;
            this.parameters = query.Parameters;
            this.isSortChanged = false;
            this.sortDescriptions = new ListSortDescriptionCollection();
        }

        /// <summary>
        /// Reads view.ViewData rather than its field, so a sort still pending on the source is
        /// applied before the data is shared. The sort terms and the parameter dictionary are
        /// shared by reference.
        /// </summary>
        internal EntityQueryView(EntityQueryView<T> view)
        {
            this.sortDescriptions = view.sortDescriptions;
            this.parameters = view.parameters;
            this.viewData = view.ViewData;
            this.isSortChanged = false;
        }

        /// <summary>
        /// Reading goes through ViewData, so a pending sort is applied first; assignment always
        /// throws NotSupportedException.
        /// </summary>
        public T this[int index]
        {
            get { return ViewData[index]; }
            set { throw new NotSupportedException(); }
        }

        public int Count
        {
            get { return ViewData.Count; }
        }

        /// <summary>
        /// This is the same dictionary as the view data's Parameters at construction, and views
        /// made with the copy constructor share it.
        /// </summary>
        [WellKnownType(typeof(EntityQueryParametersDictionary))]
        public IDictionary<string, object> Parameters
        {
            get { return parameters; }
        }

        /// <summary>
        /// The setter parses and stores sort terms, and the getter rebuilds text from them. The
        /// text read back is therefore normalized to property names with ASC or DESC, not the exact
        /// string that was set.
        /// </summary>
        public string SortExpression
        {
            get { return GetSortExpression(); }
            set
            {
                ApplySort(value);
            }
        }

        /// <summary>
        /// This is where the deferred re-sort happens. The sort is applied starting from
        /// viewData.RootData rather than from the current viewData, and the flag is cleared so the
        /// work runs once per sort change.
        /// </summary>
        internal virtual EntityQueryViewData<T> ViewData
        {
            get
            {
                if (isSortChanged)
                {
                    viewData = viewData.RootData.ApplySort(sortDescriptions);
                    isSortChanged = false;
                }
                return viewData;
            }
        }

        public EntityQueryViewEnumerable<T> AsEnumerable()
        {
            return new EntityQueryViewEnumerable<T>(this, ViewData);
        }

        /// <summary>
        /// Returns a wrapper over ViewData.Query when the data reports IsQueryable; otherwise it
        /// wraps this view's own enumeration with LINQ to Objects.
        /// </summary>
        public EntityQueryViewQueryable<T> AsQueryable()
        {
            if (ViewData.IsQueryable) { return new EntityQueryViewQueryable<T>(ViewData.Query); }
            return new EntityQueryViewQueryable<T>(((IEnumerable<T>)this).AsQueryable());
        }

        public T Row(int index)
        {
            return this[index];
        }

        /// <summary>
        /// Overridden by derived views to return a paged view of their own kind, as DataQueryView
        /// does.
        /// </summary>
        internal virtual PagedEntityQueryView<T> AsPaged()
        {
            return new PagedEntityQueryView<T>(this);
        }

        /// <summary>
        /// Raises ListChanged with type Reset and index -1, telling bound consumers to re-read the
        /// whole list.
        /// </summary>
        protected virtual void Reset()
        {
            OnListChanged(new ListChangedEventArgs(ListChangedType.Reset, -1));
        }

        /// <summary>
        /// Copies Count elements of a snapshot array into array, starting at index. Array.Copy
        /// throws if the target is too short or has an incompatible element type.
        /// </summary>
        private void CopyTo(Array array, int index)
        {
            Array.Copy(ViewData.ToArray(), 0, array, index, this.Count);
        }

        /// <summary>
        /// Parses the text with EntityQueryOrderByExpressionParser and resolves each identifier to
        /// an item property. A null or empty expression yields an empty collection, which clears
        /// the sort.
        /// </summary>
        private void ApplySort(string sortExpression)
        {
            List<ListSortDescription> sorts = new List<ListSortDescription>();
            if (!string.IsNullOrEmpty(sortExpression))
            {
                foreach (EntityQuerySortDescription sortDescription in EntityQueryOrderByExpressionParser.ParseSort(sortExpression))
                {
                    // Looks up the name among the item properties reported by ViewData, ignoring
                    // case (ignoreCase is true).
                    PropertyDescriptor propertyDescriptor = this.GetProperties().Find(sortDescription.Identifier, true);
                    // An unknown property throws before anything is stored, so the previous sort
                    // stays in effect.
                    if (propertyDescriptor == null) { throw ThrowUtilEx.EntityPropertyDoesNotExist(ViewData.QueryType.Name.LocalName, sortDescription.Identifier); }
                    sorts.Add(new ListSortDescription(propertyDescriptor, sortDescription.SortDirection == EntityQuerySortDirection.Ascending ? ListSortDirection.Ascending : ListSortDirection.Descending));
                }
            }
            // Reached only after every term has resolved; the array then becomes the new sort.
            ApplySort(new ListSortDescriptionCollection(sorts.ToArray()));
        }

        /// <summary>
        /// All sort paths end here. Nothing is re-sorted at this point: the flag defers the work to
        /// the next ViewData read, and the Reset event prompts listeners to make that read.
        /// </summary>
        private void ApplySort(ListSortDescriptionCollection sorts)
        {
            this.sortDescriptions = sorts;
            this.isSortChanged = true;
            this.Reset();
        }

        /// <summary>
        /// Rebuilds text from the stored terms. For example, terms Name ascending and Date
        /// descending give "Name ASC, Date DESC", and with no terms the result is an empty string.
        /// </summary>
        private string GetSortExpression()
        {
            StringBuilder builder = new StringBuilder();
            if (this.sortDescriptions.Count > 0)
            {
                for (int i = 0; i < this.sortDescriptions.Count; i++)
                {
                    if (i > 0) { builder.Append(", "); }
                    builder.Append(this.sortDescriptions[i].PropertyDescriptor.Name);
                    builder.Append(this.sortDescriptions[i].SortDirection == ListSortDirection.Ascending ? " ASC" : " DESC");
                }
            }
            return builder.ToString();
        }

        /// <summary>
        /// Does nothing when no handler is attached.
        /// </summary>
        private void OnListChanged(ListChangedEventArgs e)
        {
            if (listChanged != null)
            {
                listChanged(this, e);
            }
        }

        private IEnumerator<T> GetEnumerator()
        {
            return ViewData.GetEnumerator();
        }

        private PropertyDescriptorCollection GetProperties()
        {
            return GetProperties(null);
        }

        /// <summary>
        /// Delegates to ViewData's ITypedList implementation; passing null asks for the properties
        /// of the list items themselves.
        /// </summary>
        private PropertyDescriptorCollection GetProperties(PropertyDescriptor[] listAccessors)
        {
            return ((ITypedList)ViewData).GetItemProperties(listAccessors);
        }

        #region ITypedList
        PropertyDescriptorCollection ITypedList.GetItemProperties(PropertyDescriptor[] listAccessors)
        {
            return this.GetProperties(listAccessors);
        }

        string ITypedList.GetListName(PropertyDescriptor[] listAccessors)
        {
            return ((ITypedList)this.ViewData).GetListName(listAccessors);
        }
        #endregion
        #region IBindingList
        bool IBindingList.AllowEdit
        {
            get { return false; }
        }

        bool IBindingList.AllowNew
        {
            get { return false; }
        }

        bool IBindingList.AllowRemove
        {
            get { return false; }
        }

        /// <summary>
        /// True whenever at least one sort term exists, because each term adds " ASC" or " DESC" to
        /// the expression.
        /// </summary>
        bool IBindingList.IsSorted
        {
            get { return !string.IsNullOrEmpty(this.SortExpression); }
        }

        /// <summary>
        /// Reports only the first term's direction; with no terms it falls back to Ascending.
        /// </summary>
        ListSortDirection IBindingList.SortDirection
        {
            get
            {
                if (this.sortDescriptions.Count > 0) { return this.sortDescriptions[0].SortDirection; }
                return ListSortDirection.Ascending;
            }
        }

        /// <summary>
        /// Returns the first term's property, or null when the view is unsorted.
        /// </summary>
        PropertyDescriptor IBindingList.SortProperty
        {
            get
            {
                if (this.sortDescriptions.Count > 0) { return this.sortDescriptions[0].PropertyDescriptor; }
                return null;
            }
        }

        bool IBindingList.SupportsChangeNotification
        {
            get { return true; }
        }

        bool IBindingList.SupportsSearching
        {
            get { return false; }
        }

        bool IBindingList.SupportsSorting
        {
            get { return true; }
        }

        /// <summary>
        /// Only these accessors fill listChanged, so OnListChanged reaches only handlers attached
        /// through IBindingList.
        /// </summary>
        event ListChangedEventHandler IBindingList.ListChanged
        {
            add { listChanged += value; }
            remove { listChanged -= value; }
        }

        void IBindingList.AddIndex(PropertyDescriptor property)
        {
            throw new NotSupportedException();
        }

        object IBindingList.AddNew()
        {
            throw new NotSupportedException();
        }

        int IBindingList.Find(PropertyDescriptor property, object key)
        {
            throw new NotSupportedException();
        }

        void IBindingList.RemoveIndex(PropertyDescriptor property)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Replaces any existing terms, including multi-column ones, with this single property and
        /// direction.
        /// </summary>
        void IBindingList.ApplySort(PropertyDescriptor property, ListSortDirection direction)
        {
            ListSortDescription sortDescription = new ListSortDescription(property, direction);
            this.ApplySort(new ListSortDescriptionCollection(new ListSortDescription[] { sortDescription }));
        }

        /// <summary>
        /// Sets SortExpression to null, which stores an empty collection and raises Reset.
        /// </summary>
        void IBindingList.RemoveSort()
        {
            this.SortExpression = null;
        }
        #endregion
        #region IList
        object IList.this[int index]
        {
            get { return this[index]; }
            set { throw new NotSupportedException(); }
        }

        /// <summary>
        /// Fixed size and read-only match the Add, Insert, Remove, RemoveAt and Clear members
        /// below, which all throw.
        /// </summary>
        bool IList.IsFixedSize
        {
            get { return true; }
        }

        bool IList.IsReadOnly
        {
            get { return true; }
        }

        int IList.Add(object value)
        {
            throw new NotSupportedException();
        }

        void IList.Clear()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// The cast throws InvalidCastException for a value that is not a T, instead of returning
        /// false.
        /// </summary>
        bool IList.Contains(object value)
        {
            return ViewData.Contains((T)value);
        }

        /// <summary>
        /// Uses the same cast as Contains, so a value of another type throws rather than yielding
        /// -1.
        /// </summary>
        int IList.IndexOf(object value)
        {
            return ViewData.IndexOf((T)value);
        }

        void IList.Insert(int index, object value)
        {
            throw new NotSupportedException();
        }

        void IList.Remove(object value)
        {
            throw new NotSupportedException();
        }

        void IList.RemoveAt(int index)
        {
            throw new NotSupportedException();
        }
        #endregion
        #region ICollection
        void ICollection.CopyTo(Array array, int index)
        {
            this.CopyTo(array, index);
        }

        int ICollection.Count
        {
            get { return this.Count; }
        }

        bool ICollection.IsSynchronized
        {
            get { return false; }
        }

        /// <summary>
        /// The lock target is the view itself; as IsSynchronized states, the collection does no
        /// locking of its own.
        /// </summary>
        object ICollection.SyncRoot
        {
            get { return this; }
        }
        #endregion
        #region IBindingListView
        bool IBindingListView.SupportsAdvancedSorting
        {
            get { return true; }
        }

        bool IBindingListView.SupportsFiltering
        {
            get { return false; }
        }

        /// <summary>
        /// Returns the stored collection itself, which is empty when the view is unsorted.
        /// </summary>
        ListSortDescriptionCollection IBindingListView.SortDescriptions
        {
            get
            {
                return this.sortDescriptions;
            }
        }

        string IBindingListView.Filter
        {
            get { throw new NotSupportedException(); }
            set { throw new NotSupportedException(); }
        }

        /// <summary>
        /// Accepts several terms at once, in priority order, whereas IBindingList.ApplySort takes a
        /// single property.
        /// </summary>
        void IBindingListView.ApplySort(ListSortDescriptionCollection sorts)
        {
            this.ApplySort(sorts);
        }

        void IBindingListView.RemoveFilter()
        {
            throw new NotSupportedException();
        }
        #endregion

        #region IEntityQueryView<T>
        IQueryable<T> IEntityQueryView<T>.AsQueryable()
        {
            return this.AsQueryable();
        }
        #endregion
        #region IEnumerable
        /// <summary>
        /// Both enumerators are taken from ViewData at call time, so they reflect any sort applied
        /// since the last read.
        /// </summary>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        IEnumerator<T> IEnumerable<T>.GetEnumerator()
        {
            return this.GetEnumerator();
        }
        #endregion
    }
}
