using System.Collections.Generic;

namespace SelleZo.Sequence
{
    /// <summary>
    /// Instances are equal when their creators match. The hash is per object, so hashed collections
    /// will seldom treat two instances as equal.
    /// </summary>
    internal class ActivityInstanceCreatorEqualityComparer : IEqualityComparer<ActivityInstance>
    {
        public bool Equals(ActivityInstance x, ActivityInstance y)
        {
            return x.CreatedById == y.CreatedById;
        }

        public int GetHashCode(ActivityInstance obj)
        {
            return obj.GetHashCode();
        }
    }
}
