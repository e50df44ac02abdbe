namespace SelleZo.Rad.Web.UI
{
    public abstract partial class RadWebControl
    {
        /// <summary>The skin in effect: the one set, else "Default".</summary>
        protected internal string RuntimeSkin
        {
            get { return string.IsNullOrEmpty(Skin) ? "Default" : Skin; }
        }

        /// <summary>The page's script manager (the controls expect one on the page).</summary>
        protected System.Web.UI.ScriptManager ScriptManager
        {
            get { return Page == null ? null : System.Web.UI.ScriptManager.GetCurrent(Page); }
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
