using System;
using System.Collections.Generic;

namespace SelleZo.Sequence
{
    /// <summary>
    /// Two elements are equal when they are the same type and have the same stored id; elements
    /// without an id are equal only to themselves.
    /// </summary>
    [Serializable]
    public sealed class WorkflowElementComparer<T> : IEqualityComparer<T> where T : WorkflowElement
    {
        public static readonly WorkflowElementComparer<T> Default = new WorkflowElementComparer<T>();

        public bool Equals(T x, T y)
        {
            if (ReferenceEquals(x, y))
            {
                return true;
            }
            if (x == null || y == null || x.GetType() != y.GetType())
            {
                return false;
            }

            Guid xId, yId;
            return x.PropertyBag.TryGet("Id", out xId) && y.PropertyBag.TryGet("Id", out yId) && xId != Guid.Empty && xId == yId;
        }

        public int GetHashCode(T obj)
        {
            Guid id;
            return obj.PropertyBag.TryGet("Id", out id) && id != Guid.Empty ? id.GetHashCode() : obj.GetHashCode();
        }
    }
}
