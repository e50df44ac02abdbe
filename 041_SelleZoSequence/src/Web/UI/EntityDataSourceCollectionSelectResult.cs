/*
 * Wraps a select result that is itself a collection, so callers can read Count and copy items
 * without enumerating. Count and CopyTo forward to Result cast to ICollection. The class reports
 * itself as not synchronized and returns itself as SyncRoot.
 */
using System.Collections;
using SelleZo.Sequence.Data.Modeling;

namespace SelleZo.Sequence.Web.UI
{
    internal sealed class EntityDataSourceCollectionSelectResult : EntityDataSourceSelectResult, ICollection
    {
        public EntityDataSourceCollectionSelectResult( ICollection result, EntityQuery queryType )
            : base( result, queryType )
        { 
        }

        public int Count
        {
            get
            {
                return ( ( ICollection ) this.Result ).Count;
            }
        }

        public bool IsSynchronized
        {
            get
            {
                return false;
            }
        }

        public object SyncRoot
        {
            get
            {
                return this;
            }
        }

        public void CopyTo( System.Array array, int index )
        {
            ( ( ICollection ) this.Result ).CopyTo( array, index );
        }
    }
}
