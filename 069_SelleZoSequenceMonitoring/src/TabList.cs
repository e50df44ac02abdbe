using System;
using System.Collections.Generic;
using SelleZo.Sequence.Runtime;
using System.Linq;
using SelleZo.Sequence.Processes;

namespace SelleZo.Sequence.Monitoring
{       
     /// <summary>
    /// Represents a list of Tabs.
    /// </summary>
    [Serializable]
    public class TabList : EntityList<Tab>
    {

         /// <summary>
        /// Gets a Tab with a dedicated id.
        /// </summary>
        public Tab this[int id]
        {
            get
            {
                // Deleted tabs stay in the list until changes are saved, so lookups skip them; a
                // missing or deleted Id yields null.
                EnsureItems();
                for (int i = 0; i < list.Count; i++)
                {
                    if (list[i].Id == id && list[i].Status != ItemStatus.Deleted)
                        return list[i];
                }
                return null;
            }
        }

         /// <summary>
        /// Initializes a new instance of the <see cref="TabList"/> class.
        /// </summary>
        /// <param name="engine">Engine.</param>
        public TabList(IWorkflowEngine engine):base(engine)
        {
        }

        /// <summary>
        /// Loads list. This list is loaded value gived in constructor.
        /// </summary>
        protected override void LoadList()
        {            
        }

         /// <summary>
        /// Checks whether tab with specified Id can be deleted.
        /// </summary>
        /// <param name="id">Specified tab Id.</param>
        private bool CanBeDeleted(int id)
        {
            // Always false, so Remove never deletes a tab and always returns false.
            return false;
        }

        /// <summary>
        /// Checks if exist the tab with a specified order. 
        /// </summary>
        /// <param name="order">Order to be checked.</param>
        /// <returns></returns>
        private bool CheckIfExist(int order)
        {
            return CheckIfExist(order, -1);
        }

        /// <summary>
        /// Checks if exist the tab with a specified order. 
        /// </summary>
        /// <param name="order">Order to be checked.</param>
        /// <param name="id">Id to be ignored.</param>
        /// <returns></returns>
        private bool CheckIfExist(int order, int id)
        {
            EnsureItems();

            // An id of -1 ignores no tab in practice because generated Ids start at 1; deleted
            // tabs never block an order.
            return list.Exists(tab => tab.Order == order && tab.Id != id && tab.Status != ItemStatus.Deleted);
        }

        /// <summary>
        /// Creates a single xml string of all Tabs changes.
        /// Updated, Added and Deleted. 
        /// </summary>
        /// <returns></returns>
        private string CreateXmlString()
        {
            EnsureItems();
            // The column names must line up with the four values added per tab below, in the same
            // order.
            string[] cols = { "Id", "Title", "Order", "Status" };
            List<List<string>> items = new List<List<string>>();
            for (int i = 0; i < list.Count; i++)
            {
                List<string> parameters = new List<string>();
                parameters.Add(list[i].Id.ToString());
                parameters.Add(list[i].TitleList.CreateXmlString());       
                parameters.Add(list[i].Order.ToString());                
                parameters.Add(list[i].Status.ToString());
                items.Add(parameters);
            }
            return Util.CreateXml("Tabs", "Tab", cols, items);

        }

        /// <summary>
        /// Remove a tab with a specified ID. 
        /// </summary>
        /// <param name="id">Id of a Tab.</param>
        /// <returns>
        ///     True if tab was deleted.
        ///     False otherwise
        /// </returns>
        public bool Remove(int id)
        {
            EnsureItems();
            try
            {
                if (CanBeDeleted(id))
                {
                    // A tab not yet saved is dropped from the list outright; a saved one is only
                    // flagged Deleted so the deletion can be written out.
                    if (this[id].Status != ItemStatus.Added)
                        this[id].Status = ItemStatus.Deleted;                    
                    else                    
                        list.Remove(this[id]);                    
                    return true;
                }
            }
            catch (Exception ex)
            {
                Util.LogError(ex, "TabList", "Remove");
            }
            return false;
        }

        /// <summary>
        /// Add a new Tab. 
        /// </summary>
        /// <param name="order">Specified Order in list.</param>
        /// <param name="titleList">List of Titles of tab.</param>
        /// <returns>
        ///     An instance of a Tab representing created tab.
        /// </returns>
        public Tab Add(int order, TitleList titleList)
        {
            EnsureItems();

            // A tab needs at least one title and an order not held by another live tab; otherwise
            // null is returned. A null titleList throws.
            if (titleList.Count != 0 && !CheckIfExist(order))
            {
                int newID = 0;
                if (list.Count != 0)
                    newID = list.Max(tab => tab.Id);

                list.Add(new Tab(++newID, titleList, order));
                return this[newID];
            }

            return null;
        }

        /// <summary>
        /// Submits changes that have been made to the list of Tabs.
        /// </summary>
        public bool AcceptChanges()
        {
            return false; 
        }

        /// <summary>
        /// Returns a next order in Tabs list.
        /// </summary>
        /// <returns>Returns next order in in Tabs list.</returns>
        public int GetNextOrder()
        {
            EnsureItems();
            
            int maxorder = 0;
           
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i].Status != ItemStatus.Deleted)
                { 
                    // Deleted tabs are ignored, so with live orders 1 and 3 and a deleted 7 the
                    // result is 4; an empty list returns 1.
                    if (list[i].Order > maxorder)
                        maxorder = list[i].Order;
                }
            } 
            return ++maxorder;
        }
        /// <summary>
        /// Set the order of the Tab.
        /// </summary>
        /// <param name="id">Id of a Tab.</param>
        /// <param name="order">Order.</param>
        public bool SetOrder(int id, int order)
        {
            EnsureItems();

            // The tab's own current order is excluded, so setting a tab to its present order
            // succeeds. An unknown or deleted id throws a null reference.
            if (!CheckIfExist(order, id))
            {
                this[id].Order = order;
                return true;
            }
            return false;
        }


        /// <summary>
        /// Create NEW list of titles for tab      
        /// </summary>
       public TitleList NewTitleList()
       {
           // Starts from an empty Titles root so the new list is valid XML with no titles.
           return new TitleList("<Titles></Titles>");
       }
    }
}
