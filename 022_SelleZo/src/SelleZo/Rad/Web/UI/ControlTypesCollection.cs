/*
 * Collection that raises ItemAdded after each insertion, so an owner can react to items as they
 * arrive.
 */
using System;
using System.ComponentModel.Design;
using System.Web.UI;
using System.Collections.ObjectModel;

namespace SelleZo.Rad.Web.UI
    {
    public class ControlTypesCollection : Collection<ControlType>
        {
        public event Action<ControlType> ItemAdded;
        /// <summary>
        /// Add and Insert both route here. Replacing an item through the indexer does not.
        /// </summary>
        protected override void InsertItem(int index, ControlType item)
            {
            base.InsertItem(index, item);
            if (ItemAdded != null)
                {
                ItemAdded(item);
                }
            }
        }
    }
