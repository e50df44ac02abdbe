using System;
using SelleZo.Sequence.Utility;
using System.Data.SqlClient;
using System.Transactions;
using System.Collections.Generic;
using SelleZo.Sequence.Processes;

namespace SelleZo.Sequence.Monitoring
{
    /// <summary>
    /// Tab is a class that represents a element in Dashboards collection.
    /// </summary>
    [Serializable]
    public class Tab : Entity<Tab>
    {
        private int id;
        private TitleList titleList;
        private int order;

        internal Tab(int id, TitleList titleList, int order)
        {
            // The status is set first; Id is assigned through a setter that does not change
            // status, while TitleList and Order setters call ChangeStatus, so their effect on an
            // Added status depends on Entity.
            this.Status = ItemStatus.Added;
            this.Id = id;
            // Subscribing to the title list lets edits to a tab's titles mark the tab as changed.
            titleList.Change += new System.EventHandler<System.EventArgs>(ChangeStatus);
            this.TitleList = titleList; 
            this.Order = order;           
        }

       
        /// <summary>
        /// Id of tab 
        /// </summary>
        public int Id
        {
            get { return id; }
            internal set { id = value; }
        }

       /// <summary>
        /// List of title for tab 
        /// </summary>
        public TitleList TitleList
        {
            get 
            {
                return titleList; 
            }
            set
            {
                // ChangeStatus runs before the new list is stored, and the new list is not
                // subscribed here, so later edits to it do not mark the tab.
                ChangeStatus(); 
                titleList = value;
            } 
        }

        /// <summary>
        /// Order of tab
        /// </summary>
        public int Order
        {
            get { return order; }
            internal set
            {
                ChangeStatus();
                order = value;
            }
        }

        /// <summary>
        /// Compares two Tab according to their ids.  
        /// </summary>
        /// <param name="tab">Tab to compare with.</param>
        /// <returns>
        /// Less than zero if this Tab id is less than Tab tab.
        /// Zero if this Tab id is equal to Tab tab.
        /// Greater than zero if this Tab id is greater than Tab tab.
        /// </returns>
        public override int CompareTo(Tab tab)
        {
            // Tabs compare by Id only, not by Order.
            return Id.CompareTo(tab.Id);
        }
    }
}
