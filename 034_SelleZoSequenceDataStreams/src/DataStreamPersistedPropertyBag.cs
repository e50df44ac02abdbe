/*
 * Property bag whose persistence key is its Id entry. Setting Key writes Id, and IsPersisted is
 * true exactly when that entry is non-null.
 */
using System;

using SelleZo.Sequence.Internal;

namespace SelleZo.Sequence.DataStreams
{
    [Serializable]
    sealed class DataStreamPersistedPropertyBag : PropertyBag, IPersistedPropertyBag
    {
        public bool IsPersisted
        {
            get
            {
                if (Key != null)
                {
                    return true;
                }
                return false;
            }
        }

        public object Key
        {
            get { return Get("Id"); }
            set { Set("Id", value); }
        }
    }
}
