using System.ComponentModel;

namespace SelleZo.Rad.Web.UI
{
    public abstract partial class RadDataBoundControl
    {
        /// <summary>
        /// The ID of the OData data source (RadODataDataSource) the control reads its records from,
        /// instead of DataSourceID.
        /// </summary>
        [DefaultValue("")]
        public virtual string ODataDataSourceID
        {
            get { return GetViewStateValue("ODataDataSourceID", string.Empty); }
            set { ViewState["ODataDataSourceID"] = value; }
        }

        /// <summary>
        /// Whether a field of the type can be bound as a column's value (numbers, text, dates,
        /// GUIDs and the like), as ASP.NET's data lists judge it.
        /// </summary>
        public static bool IsBindableType(System.Type type)
        {
            return System.Web.UI.WebControls.BaseDataList.IsBindableType(type);
        }

        /// <summary>
        /// The value stored in view state under the key, or the default when nothing is stored.
        /// </summary>
        protected internal T GetViewStateValue<T>(string key, T defaultValue)
        {
            object value = ViewState[key];
            return value == null ? defaultValue : (T)value;
        }
    }
}
