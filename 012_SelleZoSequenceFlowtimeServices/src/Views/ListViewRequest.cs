/*
 * A paged, sortable list request; ListViewService.PrepareSettings copies its values into the
 * service settings.
 */
using System.Runtime.Serialization;
using SelleZo.Sequence.Views;

namespace SelleZo.Sequence.Flowtime.Services.Views
{
    [DataContract]
    public class ListViewRequest : ViewRequest
    {
        #region .Ctor

        internal ListViewRequest()
        {
            // The defaults of page 1, 25 rows and no sorting apply only to instances built by this
            // constructor; DataContract serializers create objects without running constructors.
            this.PageNum = 1;
            this.PageSize = 25;
            this.SortDirection = SortDirection.None;
        }
        #endregion

        #region Properties

        [DataMember]
        public int PageNum
        {
            get;
            set;
        }

        [DataMember]
        public int PageSize
        {
            get;
            set;
        }

        [DataMember]
        public virtual string SortField
        {
            get;
            set;
        }

        [DataMember]
        public virtual SortDirection SortDirection
        {
            get;
            set;
        }

        /// <summary>
        /// Names the context menu that BasedColumnsViewResponse looks up for each item.
        /// </summary>
        [DataMember]
        public virtual string ContextMenuId
        {
            get;
            set;
        }

        [DataMember]
        public bool IgnoreUserTime
        {
            get;
            set;
        }



        #endregion
    }
}
