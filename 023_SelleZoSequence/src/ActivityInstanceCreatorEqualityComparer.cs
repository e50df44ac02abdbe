using System.Collections.Generic;

namespace SelleZo.Sequence
{
    /// <summary>
    /// Instances are equal when their creators match. The hash is taken from the creator id, so hashed collections
    /// treat instances with the same creator as equal.
    /// </summary>
    internal class ActivityInstanceCreatorEqualityComparer : IEqualityComparer<ActivityInstance>
    {
        public bool Equals(ActivityInstance x, ActivityInstance y)
        {
            return x.CreatedById == y.CreatedById;
        }

        public int GetHashCode(ActivityInstance obj)
        {
            return EqualityComparer<object>.Default.GetHashCode(obj.CreatedById);
        }
    }
}
