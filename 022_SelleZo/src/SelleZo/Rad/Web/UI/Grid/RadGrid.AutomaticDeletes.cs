using System.Collections.Specialized;

namespace SelleZo.Rad.Web.UI
{
    public partial class RadGrid
    {
        private static readonly object EventItemDeleted = new object();

        /// <summary>Whether the grid's delete command removes the row through its data source; off by default.</summary>
        public virtual bool AllowAutomaticDeletes
        {
            get { object value = ViewState["AllowAutomaticDeletes"]; return value != null && (bool)value; }
            set { ViewState["AllowAutomaticDeletes"] = value; }
        }

        /// <summary>Raised after the grid's data source deleted the record of a row (automatic deletes).</summary>
        public event GridDeletedEventHandler ItemDeleted
        {
            add { Events.AddHandler(EventItemDeleted, value); }
            remove { Events.RemoveHandler(EventItemDeleted, value); }
        }

        /// <summary>Deletes the row's record through the grid's data source by the row's data keys, raises ItemDeleted and binds again.</summary>
        private void DeleteAutomatically(GridDataItem item)
        {
            OrderedDictionary keys = new OrderedDictionary();
            foreach (string name in item.OwnerTableView.DataKeyNames ?? new string[0])
            {
                keys[name] = item.GetDataKeyValue(name);
            }
            GetData().Delete(keys, new OrderedDictionary(), (affected, exception) =>
            {
                GridDeletedEventHandler handler = (GridDeletedEventHandler)Events[EventItemDeleted];
                if (handler != null)
                {
                    handler(this, new GridDeletedEventArgs(item));
                }
                return exception == null;
            });
            DataBind();
        }
    }
}
