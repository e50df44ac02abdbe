namespace SelleZo.Rad.Web.UI
{
    public partial class RadGrid
    {
        /// <summary>Whether the grid's delete command removes the row through its data source; off by default.</summary>
        public virtual bool AllowAutomaticDeletes
        {
            get { object value = ViewState["AllowAutomaticDeletes"]; return value != null && (bool)value; }
            set { ViewState["AllowAutomaticDeletes"] = value; }
        }
    }
}
