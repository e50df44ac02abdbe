using System.Web.UI;

namespace SelleZo.Sequence.Client.Web.UI
{
	/// <summary>
	/// Typed view state access (this part's own copy of the web helpers, in the namespace its
	/// designer view imports for them).
	/// </summary>
	internal static class UIExtensions
	{
		/// <summary>
		/// defaultValue when the key is absent; a stored value of another type throws.
		/// </summary>
		internal static T Get<T>(this StateBag bag, string key, T defaultValue)
		{
			object value = bag[key];
			return value != null ? (T)value : defaultValue;
		}

		internal static void Set<T>(this StateBag bag, string key, T value)
		{
			bag[key] = value;
		}
	}
}
