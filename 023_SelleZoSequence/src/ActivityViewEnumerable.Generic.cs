using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SelleZo.Sequence.Activities;

namespace SelleZo.Sequence
{
    /// <summary>
    /// Represents an enumerable of activity instance view.
    /// </summary>
    /// <typeparam name="T">The type of the enumerable iterator</typeparam>
    internal sealed class ActivityViewEnumerable<T> : IEnumerable<T> where T : ActivityView
    {
        /// <summary>
        /// Typed wrapper: each accessor casts with as, so a view of another type comes back as null
        /// instead of throwing.
        /// </summary>
        private ActivityViewEnumerable scope;

        internal ActivityViewEnumerable(ActivityViewEnumerable scope)
        {
            this.scope = scope;
        }

        /// <summary>
        /// Gets the last object.
        /// </summary>
        /// <returns></returns>
        public T Last()
        {
            return this.scope.Last() as T;
        }

        /// <summary>
        /// Gets the first object.
        /// </summary>
        /// <returns></returns>
        public T First()
        {
            return this.scope.First() as T;
        }

        /// <summary>
        /// Gets an object by its index.
        /// </summary>
        /// <returns></returns>
        public T At(int index)
        {
            return this.scope.At(index) as T;
        }

        /// <summary>
        /// Filters the enumerable set based on specified predicate.
        /// </summary>
        /// <param name="predicate">The boolean predicate.</param>
        /// <returns></returns>
        public ActivityViewEnumerable<T> Where(Func<T, bool> predicate)
        {
            // Cast throws InvalidCastException during enumeration if any view in the scope is not
            // a T.
            return new ActivityViewEnumerable<T>(
                new ActivityViewEnumerable(scope.Activity, scope.WorkflowView,
                from v in scope.Cast<T>() where predicate(v) select v.Owner));
        }

        /// <summary>
        /// Gets the index of the group with specified name.
        /// </summary>
        /// <param name="groupName">Name of the group.</param>
        /// <returns></returns>
        internal int GroupIndex(String groupName)
        {
            // Throws NullReferenceException when Group finds no matching view or the view is not a
            // T.
            return this.Group(groupName).Index;
        }

        internal T Group(String groupName)
        {
            return this.scope.Group(groupName) as T;
        }

        internal ActivityInstance GetByIndex(int index)
        {
            return this.scope.GetByIndex(index);
        }

        #region IEnumerable<T> Members

        public IEnumerator<T> GetEnumerator()
        {
            // Cast is explicit here, unlike the as casts above, so a wrong view type throws.
            return scope.Cast<T>().GetEnumerator();
        }

        #endregion

        #region IEnumerable Members

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        #endregion
    }
}
