/*
 * Adapts many kinds of data source to one row cursor that offers Read, Current, per-row value
 * lookup, and paging and sorting operations that hand back another cursor. Create picks an
 * implementation from the runtime type of the source: DataSet or DataTable, a method result
 * wrapping another source, IDataReader, XmlReader, typed sequences through CreateGeneric, untyped
 * lists and sequences, a lone object, or null. The index-based cursors start at -1, and Read moves
 * one step and reports whether the index is still below Count; Current and GetValue then read that
 * row. The reader-backed cursors run forward only, throw on Count, Seek, Skip, Take and ApplySort,
 * and close their reader on Dispose.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Xml;

namespace SelleZo.Sequence.Linq
{
    using Dynamic.Data;
    using Utility;

    /// <summary>
    /// Base cursor. Each subclass decides how rows are fetched and throws NotSupportedException for
    /// the operations it does not offer.
    /// </summary>
    internal abstract class EntityQueryViewRawData : IDisposable
    {
        /// <summary>
        /// Found by name through reflection, so CreateGeneric must stay a private static method
        /// with exactly that name; otherwise this is null and typed sources fail in Create.
        /// </summary>
        private static MethodInfo createGenericMethod = typeof(EntityQueryViewRawData).GetMethod("CreateGeneric", BindingFlags.Static | BindingFlags.NonPublic);

        protected EntityQueryViewRawData() { }

        /// <summary>
        /// Reader-backed cursors return false; the method-result wrapper passes on its inner
        /// cursor's answer.
        /// </summary>
        internal virtual bool CanSeek => true;

        internal abstract object Current { get; }

        internal abstract int Count { get; }

        /// <summary>
        /// Defaults to Count; the queryable cursors override it so the query provider counts the
        /// rows instead of every item being buffered.
        /// </summary>
        internal virtual int TotalItemCount => Count;

        /// <summary>
        /// Looks up a property of the current item by name through TypeDescriptor, ignoring case,
        /// so "name" matches a Name property. A null current item gives null rather than an error,
        /// while a missing property raises the error built by ThrowUtilEx.
        /// </summary>
        internal virtual object GetValue(string expression)
        {
            var current = Current;
            if (current != null)
            {
                var properties = TypeDescriptor.GetProperties(current);
                var descriptor = properties.Find(expression, true);

                if (descriptor == null)
                {
                    throw ThrowUtilEx.EntityQueryViewRawDataPropertyDoesNotExist(current.GetType().Name, expression);
                }

                return descriptor.GetValue(current);
            }

            return null;
        }

        /// <summary>
        /// Only the method-result wrapper returns a value here; every other cursor gives null.
        /// </summary>
        internal virtual object GetParameterValue(string expression)
        {
            return null;
        }

        internal abstract void Seek(int index);

        /// <summary>
        /// Index-based cursors increment and then compare with Count, so with three items Read
        /// returns true for indexes 0, 1 and 2 and false once the index reaches 3.
        /// </summary>
        internal abstract bool Read();

        /// <summary>
        /// Skip, Take and ApplySort leave this cursor as it is and return another whose index
        /// starts before its first row; the empty cursor returns itself.
        /// </summary>
        internal abstract EntityQueryViewRawData Skip(int count);

        internal abstract EntityQueryViewRawData Take(int count);

        internal abstract EntityQueryViewRawData ApplySort(ListSortDescriptionCollection sorts);

        /// <summary>
        /// Branch order matters: tables, method results and readers are matched first, and a typed
        /// sequence found by FindIEnumerable is handled before the untyped IQueryable, IList and
        /// IEnumerable fallbacks are tried.
        /// </summary>
        internal static EntityQueryViewRawData Create(object dataSource)
        {
            if (dataSource is DataSet || dataSource is DataTable)
            {
                DataTable dataTable = null;

                if (dataSource is DataTable)
                {
                    dataTable = (DataTable)dataSource;
                }
                else
                {
                    var dataSet = (DataSet)dataSource;
                    // Only the first table of a DataSet is used; a DataSet with no tables becomes
                    // a new empty table, so the cursor reports Count 0.
                    if (dataSet.Tables.Count > 0)
                    {
                        dataTable = dataSet.Tables[0];
                    }
                    else
                    {
                        dataTable = new DataTable();
                    }
                }

                return new DataTableEntityQueryViewRawData(dataTable);
            }
            else if (dataSource is IMethodDataResult)
            {
                var methodResult = (IMethodDataResult)dataSource;

                // The rows come from the source that owns the method result's reader, built by a
                // recursive call to Create, and the wrapper adds the method result's value binding
                // on top.
                return new MethodEntityQueryViewRawData(methodResult, Create(methodResult.Reader.Owner));
            }
            else if (dataSource is IDataReader)
            {
                return new DataReaderEntityQueryViewRawData((IDataReader)dataSource);
            }
            else if (dataSource is XmlReader)
            {
                return new XmlReaderEntityQueryViewRawData((XmlReader)dataSource);
            }
            else if (dataSource != null)
            {
                var itemType = TypeUtilEx.FindIEnumerable(dataSource.GetType());
                if (itemType != null)
                {
                    // CreateGeneric is invoked with T set to the first generic argument of the
                    // type the helper returned, so typed sources get typed cursors.
                    return (EntityQueryViewRawData)createGenericMethod
                        .MakeGenericMethod(itemType.GetGenericArguments()[0])
                        .Invoke(null, new object[] { dataSource });
                }

                if (dataSource is IQueryable)
                {
                    return new EnumerableEntityQueryViewRawData((IEnumerable)dataSource);
                }
                else if (dataSource is IList)
                {
                    return new ListEntityQueryViewRawData((IList)dataSource);
                }
                else if (dataSource is IEnumerable)
                {
                    return new EnumerableEntityQueryViewRawData((IEnumerable)dataSource);
                }

                // Any other non-null object becomes a one-item sequence, so Read succeeds once and
                // Current is that object.
                return new EnumerableEntityQueryViewRawData(new[] { dataSource });
            }

            // A null source gives a cursor with Count 0 whose Read returns false.
            return new EmptyEntityQueryViewRawData();
        }

        protected virtual void Dispose(bool disposing)
        {
        }

        /// <summary>
        /// Dispose(bool) does nothing in the base class; only the reader cursors override it to
        /// close their reader.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Checked from most to least capable: IQueryable&lt;T&gt; keeps paging in the provider,
        /// IList&lt;T&gt; (which includes arrays and List&lt;T&gt;) is used without copying,
        /// ICollection&lt;T&gt; gives Count without enumerating, and anything else is buffered on
        /// first use.
        /// </summary>
        private static EntityQueryViewRawData CreateGeneric<T>(IEnumerable<T> dataSource)
        {
            if (dataSource is IQueryable<T>)
            {
                return new QueryableEntityQueryViewRawData<T>((IQueryable<T>)dataSource);
            }
            else if (dataSource is IList<T>)
            {
                return new ListEntityQueryViewRawData<T>((IList<T>)dataSource);
            }
            else if (dataSource is ICollection<T>)
            {
                return new CollectionEntityQueryViewRawData<T>((ICollection<T>)dataSource);
            }

            return new EnumerableEntityQueryViewRawData<T>(dataSource);
        }

        #region Raw data implementations

        /// <summary>
        /// Walks the rows of a DataTable by index. The index starts at -1, so reading Current
        /// before the first Read indexes out of range.
        /// </summary>
        private class DataTableEntityQueryViewRawData : EntityQueryViewRawData
        {
            private DataTable table;
            private Int32 index;
            private Int32 count;

            internal DataTableEntityQueryViewRawData(DataTable table)
            {
                this.table = table;
                this.index = -1;
                this.count = table.Rows.Count;
            }

            internal override object Current
            {
                get
                {
                    return CurrentRow;
                }
            }

            internal override int Count
            {
                get
                {
                    // Read from the table each time, so rows added or removed later change the
                    // bound that Read checks.
                    return table.Rows.Count;
                }
            }

            private DataRow CurrentRow
            {
                get
                {
                    return table.Rows[index];
                }
            }

            internal override void Seek(int index)
            {
                this.index = index;
            }

            internal override bool Read()
            {
                index++;
                return index < Count;
            }

            internal override object GetValue(string expression)
            {
                // Reads a column of the current row by name through the DataRow indexer instead of
                // the base TypeDescriptor path.
                return CurrentRow[expression];
            }

            /// <summary>
            /// Paging and sorting go through DataTable.AsEnumerable and produce a buffered DataRow
            /// sequence cursor.
            /// </summary>
            internal override EntityQueryViewRawData Skip(int count)
            {
                return new DataRowEnumerableEntityQueryViewRawData(table.AsEnumerable().Skip(count));
            }

            internal override EntityQueryViewRawData Take(int count)
            {
                return new DataRowEnumerableEntityQueryViewRawData(table.AsEnumerable().Take(count));
            }

            internal override EntityQueryViewRawData ApplySort(ListSortDescriptionCollection sorts)
            {
                return new DataRowEnumerableEntityQueryViewRawData(table.AsEnumerable().OrderBy(sorts));
            }
        }

        /// <summary>
        /// Cursor returned by the DataTable cursor's Skip, Take and ApplySort; GetValue reads
        /// columns by name from the current row.
        /// </summary>
        private class DataRowEnumerableEntityQueryViewRawData : EnumerableEntityQueryViewRawData<DataRow>
        {
            internal DataRowEnumerableEntityQueryViewRawData(IEnumerable<DataRow> coll)
                : base(coll)
            {

            }

            internal override object GetValue(string expression)
            {
                return CurrentItem[expression];
            }

            internal override EntityQueryViewRawData ApplySort(ListSortDescriptionCollection sorts)
            {
                // Throws, so a table that has already been paged or sorted cannot be sorted again;
                // sorting has to come before Skip or Take.
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Forwards movement and counts to an inner cursor and routes value lookups through the
        /// method result's binder.
        /// </summary>
        private class MethodEntityQueryViewRawData : EntityQueryViewRawData
        {
            private IMethodDataResult methodResult;
            private EntityQueryViewRawData rawData;

            internal MethodEntityQueryViewRawData(IMethodDataResult methodResult, EntityQueryViewRawData rawData)
            {
                this.methodResult = methodResult;
                this.rawData = rawData;
            }

            internal override bool CanSeek => rawData.CanSeek;

            internal override object Current
            {
                get
                {
                    return rawData.Current;
                }
            }

            internal override int Count
            {
                get
                {
                    return rawData.Count;
                }
            }

            internal override void Seek(int index)
            {
                rawData.Seek(index);
            }

            internal override bool Read()
            {
                return rawData.Read();
            }

            /// <summary>
            /// An empty expression returns the whole current item. Otherwise SetCurrent is called
            /// with the current item before the binder reads the member, so these two calls must
            /// keep this order.
            /// </summary>
            internal override object GetValue(string expression)
            {
                if (String.IsNullOrEmpty(expression))
                {
                    return Current;
                }

                // Set current
                methodResult.SetCurrent(Current);

                // Read the value
                return methodResult.Binder.GetMemberValue(methodResult.Reader, expression);
            }

            /// <summary>
            /// Unlike GetValue, this does not call SetCurrent first, and an empty expression gives
            /// null.
            /// </summary>
            internal override object GetParameterValue(string expression)
            {
                if (String.IsNullOrEmpty(expression))
                {
                    return null;
                }

                // Read the value
                return methodResult.Binder.GetExpressionValue(methodResult.Reader, expression);
            }

            /// <summary>
            /// The paged or sorted inner cursor is wrapped again with the same method result, so
            /// value lookups keep working on the new cursor.
            /// </summary>
            internal override EntityQueryViewRawData Skip(int count)
            {
                return new MethodEntityQueryViewRawData(methodResult, rawData.Skip(count));
            }

            internal override EntityQueryViewRawData Take(int count)
            {
                return new MethodEntityQueryViewRawData(methodResult, rawData.Take(count));
            }

            internal override EntityQueryViewRawData ApplySort(ListSortDescriptionCollection sorts)
            {
                return new MethodEntityQueryViewRawData(methodResult, rawData.ApplySort(sorts));
            }
        }

        /// <summary>
        /// Forward-only cursor over an IDataReader: Current is the reader itself, and each Read
        /// advances it by one record.
        /// </summary>
        private class DataReaderEntityQueryViewRawData : EntityQueryViewRawData
        {
            private IDataReader reader;

            internal DataReaderEntityQueryViewRawData(IDataReader reader)
            {
                this.reader = reader;
            }

            internal override object Current
            {
                get
                {
                    return reader;
                }
            }

            internal override int Count
            {
                get
                {
                    // Count, Seek, Skip, Take and ApplySort all throw here, so callers have to
                    // check CanSeek and use only Read, Current and GetValue.
                    throw new NotSupportedException();
                }
            }

            internal override bool CanSeek
            {
                get
                {
                    return false;
                }
            }

            internal override object GetValue(string expression)
            {
                // Reads a column of the current record by name through the reader's indexer.
                return reader[expression];
            }

            internal override bool Read()
            {
                return reader.Read();
            }

            internal override void Seek(int index)
            {
                throw new NotSupportedException();
            }

            internal override EntityQueryViewRawData Skip(int count)
            {
                throw new NotSupportedException();
            }

            internal override EntityQueryViewRawData Take(int count)
            {
                throw new NotSupportedException();
            }

            internal override EntityQueryViewRawData ApplySort(ListSortDescriptionCollection sorts)
            {
                throw new NotSupportedException();
            }

            /// <summary>
            /// Closes the reader, so the cursor owns it and the reader must not be used after this
            /// cursor is disposed.
            /// </summary>
            protected override void Dispose(bool disposing)
            {
                if (disposing)
                {
                    reader.Close();
                }
            }
        }

        /// <summary>
        /// Forward-only cursor that treats each element start reached in an XmlReader as a row;
        /// Count, Seek, paging and sorting throw.
        /// </summary>
        private class XmlReaderEntityQueryViewRawData : EntityQueryViewRawData
        {
            private XmlReader reader;
            private XmlReader currentReader;

            internal XmlReaderEntityQueryViewRawData(XmlReader reader)
            {
                this.reader = reader;
            }

            internal override object Current
            {
                get
                {
                    return reader;
                }
            }

            internal override int Count
            {
                get
                {
                    throw new NotSupportedException();
                }
            }

            internal override bool CanSeek
            {
                get
                {
                    return false;
                }
            }

            /// <summary>
            /// Reads an attribute of the element the reader is on, by name, through the reader's
            /// indexer.
            /// </summary>
            internal override object GetValue(string expression)
            {
                return reader[expression];
            }

            /// <summary>
            /// Because StrictReadToNextElement reads before it checks, an element the reader is
            /// already on at the first Read is passed over. At the end of input the node type is no
            /// longer Element, and Read returns false.
            /// </summary>
            internal override bool Read()
            {
                StrictReadToNextElement();

                if (reader.NodeType == XmlNodeType.Element)
                {
                    // A subtree reader over the element just reached is kept in currentReader.
                    currentReader = reader.ReadSubtree();
                    return true;
                }

                return false;
            }

            internal override void Seek(int index)
            {
                throw new NotSupportedException();
            }

            internal override EntityQueryViewRawData Skip(int count)
            {
                throw new NotSupportedException();
            }

            internal override EntityQueryViewRawData Take(int count)
            {
                throw new NotSupportedException();
            }

            internal override EntityQueryViewRawData ApplySort(ListSortDescriptionCollection sorts)
            {
                throw new NotSupportedException();
            }

            protected override void Dispose(bool disposing)
            {
                if (disposing)
                {
                    reader.Close();
                }
            }

            /// <summary>
            /// Advances at least one node, then stops on the first element start or runs to the end
            /// of input.
            /// </summary>
            private void StrictReadToNextElement()
            {
                while (reader.Read())
                {
                    if (reader.NodeType == XmlNodeType.Element)
                    {
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Untyped sequence cursor that, by default, copies the items into a list on first access
        /// to Current or Count. The source is then enumerated once for reading, and later changes
        /// to it are not seen.
        /// </summary>
        private class EnumerableEntityQueryViewRawData : EntityQueryViewRawData
        {
            private Int32 index;
            private IEnumerable enumerable;
            private IList items;

            internal EnumerableEntityQueryViewRawData(IEnumerable enumerable)
            {
                this.enumerable = enumerable;
                this.index = -1;
                this.items = null;
            }

            internal override object Current
            {
                get
                {
                    EnsureItems();
                    return items[index];
                }
            }

            internal override Int32 Count
            {
                get
                {
                    EnsureItems();
                    return items.Count;
                }
            }

            internal override void Seek(Int32 index)
            {
                this.index = index;
            }

            internal override Boolean Read()
            {
                index++;
                return index < Count;
            }

            /// <summary>
            /// Paging casts the items to object and moves to the typed cursor. It works on the
            /// source rather than the buffer, so the new cursor enumerates the source again.
            /// </summary>
            internal override EntityQueryViewRawData Skip(Int32 count)
            {
                return new EnumerableEntityQueryViewRawData<Object>(enumerable.Cast<Object>().Skip(count));
            }

            internal override EntityQueryViewRawData Take(Int32 count)
            {
                return new EnumerableEntityQueryViewRawData<Object>(enumerable.Cast<Object>().Take(count));
            }

            internal override EntityQueryViewRawData ApplySort(ListSortDescriptionCollection sorts)
            {
                // Sorting stays untyped, through an OrderBy overload that takes the sort
                // descriptions.
                return new EnumerableEntityQueryViewRawData(enumerable.OrderBy(sorts));
            }

            /// <summary>
            /// Subclasses override this to skip the copy; the default enumerates the source into an
            /// ArrayList.
            /// </summary>
            protected virtual IList GetList()
            {
                var arrayList = new ArrayList();
                foreach (var item in enumerable)
                {
                    arrayList.Add(item);
                }

                return arrayList;
            }

            private void EnsureItems()
            {
                if (items == null)
                {
                    items = GetList();
                }
            }
        }

        /// <summary>
        /// Count comes straight from the collection, so Count and Read force no copy. Current still
        /// buffers through GetList, so the count stays live while the items are a snapshot taken at
        /// the first Current.
        /// </summary>
        private class CollectionEntityQueryViewRawData : EnumerableEntityQueryViewRawData
        {
            private ICollection coll;

            internal CollectionEntityQueryViewRawData(ICollection coll)
                : base(coll)
            {
                this.coll = coll;
            }

            internal override Int32 Count
            {
                get
                {
                    return coll.Count;
                }
            }
        }

        /// <summary>
        /// Uses the list itself as the item store, so no copy is made and Current sees later
        /// changes to the list.
        /// </summary>
        private class ListEntityQueryViewRawData : CollectionEntityQueryViewRawData
        {
            private IList list;

            internal ListEntityQueryViewRawData(IList list)
                : base(list)
            {
                this.list = list;
            }

            protected override IList GetList()
            {
                return list;
            }
        }

        /// <summary>
        /// Untyped IQueryable cursor whose paging is added to the query expression, so the provider
        /// performs Skip and Take.
        /// </summary>
        private class QueryableEntityQueryViewRawData : EnumerableEntityQueryViewRawData
        {
            private IQueryable queryable;
            /// <summary>
            /// -1 marks the total as not yet computed; the count query runs once and the result is
            /// cached.
            /// </summary>
            private Int32 totalItemCount;

            internal QueryableEntityQueryViewRawData(IQueryable queryable)
                : base(queryable)
            {
                this.queryable = queryable;
                this.totalItemCount = -1;
            }

            internal override Int32 TotalItemCount
            {
                get
                {
                    if (totalItemCount == -1)
                    {
                        totalItemCount = queryable.Cast<Object>().Count();
                    }

                    return totalItemCount;
                }
            }

            internal override EntityQueryViewRawData Skip(Int32 count)
            {
                // Builds a call to Queryable.Skip with the query's element type as type argument
                // and the count as a constant, and asks the same provider for the new query.
                return new QueryableEntityQueryViewRawData(queryable.Provider.CreateQuery(
                    Expression.Call(typeof(Queryable), "Skip", new Type[] { queryable.ElementType }, queryable.Expression, Expression.Constant(count))
                ));
            }

            internal override EntityQueryViewRawData Take(Int32 count)
            {
                return new QueryableEntityQueryViewRawData(queryable.Provider.CreateQuery(
                    Expression.Call(typeof(Queryable), "Take", new Type[] { queryable.ElementType }, queryable.Expression, Expression.Constant(count))
                ));
            }
        }

        /// <summary>
        /// Typed counterpart of the untyped sequence cursor, with the same index protocol and the
        /// same one-time copy on first access to Current or Count.
        /// </summary>
        private class EnumerableEntityQueryViewRawData<T> : EntityQueryViewRawData
        {
            private Int32 index;
            private IEnumerable<T> enumerable;
            private IList<T> items;

            internal EnumerableEntityQueryViewRawData(IEnumerable<T> enumerable)
            {
                this.enumerable = enumerable;
                this.index = -1;
                this.items = null;
            }

            internal override object Current
            {
                get
                {
                    return CurrentItem;
                }
            }

            internal override Int32 Count
            {
                get
                {
                    EnsureItems();
                    return items.Count;
                }
            }

            /// <summary>
            /// Protected so the DataRow cursor can read columns from the typed row without a cast.
            /// </summary>
            protected T CurrentItem
            {
                get
                {
                    EnsureItems();
                    return items[index];
                }
            }

            internal override void Seek(Int32 index)
            {
                this.index = index;
            }

            internal override Boolean Read()
            {
                index++;
                return index < Count;
            }

            /// <summary>
            /// Skip and Take apply to the source sequence, not the buffer, so the new cursor
            /// enumerates the source again.
            /// </summary>
            internal override EntityQueryViewRawData Skip(Int32 count)
            {
                return new EnumerableEntityQueryViewRawData<T>(enumerable.Skip(count));
            }

            internal override EntityQueryViewRawData Take(Int32 count)
            {
                return new EnumerableEntityQueryViewRawData<T>(enumerable.Take(count));
            }

            internal override EntityQueryViewRawData ApplySort(ListSortDescriptionCollection sorts)
            {
                // Subclasses inherit this, so sorting a queryable, list or collection cursor gives
                // a plain typed sequence cursor, whose TotalItemCount no longer asks a provider.
                return new EnumerableEntityQueryViewRawData<T>(enumerable.OrderBy(sorts));
            }

            protected virtual IList<T> GetList()
            {
                var list = new List<T>();
                foreach (var item in enumerable)
                {
                    list.Add(item);
                }

                return list;
            }

            private void EnsureItems()
            {
                if (items == null)
                {
                    items = GetList();
                }
            }
        }

        /// <summary>
        /// Count comes from the collection without enumerating, while Current still copies the
        /// items on first access through the inherited GetList.
        /// </summary>
        private class CollectionEntityQueryViewRawData<T> : EnumerableEntityQueryViewRawData<T>
        {
            private ICollection<T> coll;

            internal CollectionEntityQueryViewRawData(ICollection<T> coll)
                : base(coll)
            {
                this.coll = coll;
            }

            internal override int Count
            {
                get
                {
                    return coll.Count;
                }
            }
        }

        /// <summary>
        /// Returns the list itself from GetList, so the list is indexed directly and never copied.
        /// </summary>
        private class ListEntityQueryViewRawData<T> : CollectionEntityQueryViewRawData<T>
        {
            private IList<T> list;

            internal ListEntityQueryViewRawData(IList<T> list)
                : base(list)
            {
                this.list = list;
            }

            protected override IList<T> GetList()
            {
                return list;
            }
        }

        /// <summary>
        /// Typed queryable cursor: Skip and Take compose onto the query through Queryable, and
        /// TotalItemCount asks the provider once, while Count and Current still buffer the query's
        /// results on first use.
        /// </summary>
        private class QueryableEntityQueryViewRawData<T> : EnumerableEntityQueryViewRawData<T>
        {
            private IQueryable<T> queryable;
            private Int32 totalItemCount;

            internal QueryableEntityQueryViewRawData(IQueryable<T> queryable)
                : base(queryable)
            {
                this.queryable = queryable;
                this.totalItemCount = -1;
            }

            internal override Int32 TotalItemCount
            {
                get
                {
                    if (totalItemCount == -1)
                    {
                        // Counts the query this cursor holds, so after Take(10) the total is at
                        // most 10, not the size of the unpaged source.
                        totalItemCount = queryable.Count();
                    }

                    return totalItemCount;
                }
            }

            internal override EntityQueryViewRawData Skip(Int32 count)
            {
                return new QueryableEntityQueryViewRawData<T>(queryable.Skip(count));
            }

            internal override EntityQueryViewRawData Take(Int32 count)
            {
                return new QueryableEntityQueryViewRawData<T>(queryable.Take(count));
            }
        }

        /// <summary>
        /// Used for a null source: it has no rows and Read returns false. Paging and sorting return
        /// the same instance, and reading Current, seeking or asking for a value throws.
        /// </summary>
        private class EmptyEntityQueryViewRawData : EntityQueryViewRawData
        {
            internal EmptyEntityQueryViewRawData() { }

            internal override object Current
            {
                get
                {
                    throw new NotSupportedException();
                }
            }

            internal override int Count
            {
                get
                {
                    return 0;
                }
            }

            internal override void Seek(int index)
            {
                throw new NotSupportedException();
            }

            internal override bool Read()
            {
                return false;
            }

            internal override object GetValue(string expression)
            {
                throw new NotSupportedException();
            }

            internal override EntityQueryViewRawData Skip(int count)
            {
                return this;
            }

            internal override EntityQueryViewRawData Take(int count)
            {
                return this;
            }

            internal override EntityQueryViewRawData ApplySort(ListSortDescriptionCollection sorts)
            {
                return this;
            }
        }

        #endregion
    }
}
