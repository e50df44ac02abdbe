/*
 * Typed shortcuts for reading and writing ASP.NET StateBag (ViewState) entries with defaults, plus
 * a typed FindControl. A missing key and a stored null both fall back to the default.
 */
#pragma warning disable 1591

namespace SelleZo.Sequence.Diagrams.Web.UI
{
    using System.Web.UI;

	internal static class UIExtensions
    {
        /// <summary>
        /// Returns default(T) when the key is missing, such as false for bool. A stored value of
        /// another type throws InvalidCastException on the cast: a boxed int read as long fails.
        /// </summary>
        internal static T Get<T>(this StateBag bag, string key)
        {
            var value = bag[key];

            if (value != null)
            {
                return (T)value;
            }

            return default(T);
        }

        /// <summary>
        /// Used for ViewState settings whose default is not default(T), such as Zoom defaulting to
        /// 1.
        /// </summary>
        internal static T Get<T>(this StateBag bag, string key, T defaultValue)
        {
            var value = bag[key];

            if (value != null)
            {
                return (T)value;
            }

            return defaultValue;
        }

        internal static void Set<T>(this StateBag bag, string key, T value)
        {
            bag[key] = value;
        }

        internal static object Get(this StateBag bag, string key)
        {
            return bag[key];
        }

        internal static object Get(this StateBag bag, string key, object defaultValue)
        {
            var value = bag[key];

            if (value != null)
            {
                return value;
            }

            return defaultValue;
        }

        internal static void Set(this StateBag bag, string key, object value)
        {
            bag[key] = value;
        }

        /// <summary>
        /// Returns null both when no control has the id and when the control found is not a T.
        /// </summary>
        internal static T FindControl<T>(this Control parent, string id)
            where T : Control
        {
            return parent.FindControl(id) as T;
        }
    }
}
