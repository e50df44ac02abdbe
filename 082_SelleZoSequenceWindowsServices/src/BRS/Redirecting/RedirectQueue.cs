/*
 * Ordered list of workflow instance ids to be redirected. Enqueue appends at the back. Push puts
 * an id at the front so that it is taken next. Peek and Dequeue read from the front. The interface
 * members expose the list for enumeration and counting.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace SelleZo.Sequence.WindowsServices.BRS.Redirecting
{
    internal class RedirectQueue : IEnumerable<long>, ICollection
    {
        private List<long> queue;

        internal RedirectQueue()
        {
            // Duplicates are allowed, because Enqueue and Push do not check Contains.
            this.queue = new List<long>();
        }

        #region IEnumerable<long> Members

        IEnumerator<long> IEnumerable<long>.GetEnumerator()
        {
            return this.queue.GetEnumerator();
        }

        #endregion

        #region IEnumerable Members

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.queue.GetEnumerator();
        }

        #endregion

        #region ICollection Members

        void ICollection.CopyTo(Array array, int index)
        {
            this.queue.CopyTo((long[])(Array)array, index);
        }

        int ICollection.Count
        {
            get { return queue.Count; }
        }

        bool ICollection.IsSynchronized
        {
            get { return true; }
        }

        object ICollection.SyncRoot
        {
            // Returns the queue object itself as the lock object.
            get { return this; }
        }

        #endregion

        internal int Count
        {
            get { return this.queue.Count; }
        }

        internal void Clear()
        {
            this.queue.Clear();
        }

        internal bool Contains(long workflowInstanceId)
        {
            // Linear scan over the whole list.
            return this.queue.Contains(workflowInstanceId);
        }

        internal void CopyTo(long[] array, int arrayIndex)
        {
            this.queue.CopyTo(array, arrayIndex);
        }

        internal long Peek()
        {
            // Returns 0 when the queue is empty. An id of 0 therefore looks the same as "no item".
            return this.queue.FirstOrDefault();
        }

        internal long Dequeue()
        {
            // With [7, 3, 7], this returns 7 and leaves [3, 7], because Remove deletes the first
            // occurrence, which is the head. An empty queue returns 0 and nothing is removed.
            var first = queue.FirstOrDefault();
            if (first != 0)
                this.queue.Remove(first);

            return first;
        }

        internal void Enqueue(long workflowInstanceId)
        {
            this.queue.Add(workflowInstanceId);
        }

        internal void Push(long workflowInstanceId)
        {
            // Insert at index 0 shifts every element, so the cost grows with the queue length.
            this.queue.Insert(0, workflowInstanceId);
        }

        internal long[] ToArray()
        {
            return this.queue.ToArray();
        }

        internal void TrimExcess()
        {
            this.queue.TrimExcess();
        }

    }
}
