using System.Web.UI;

namespace SelleZo.Sequence.Forms.Web.UI.Controls
{
    internal static class Utility
    {
        /// <summary>
        /// The value stored under the key, or the default when nothing is stored.
        /// </summary>
        internal static object GetValueFromViewState(StateBag viewState, string key, object defaultValue)
        {
            object value = viewState[key];
            return value ?? defaultValue;
        }
    }
}
