using System.Web.UI;

namespace SelleZo.Sequence.Client.Web.UI.Views
{
	/// <summary>
	/// Typed view state access (this part's own copy of the explorer's web helpers, part 031's
	/// UIExtensions).
	/// </summary>
	internal static class UIExtensions
	{
		/// <summary>
		/// default(T) when the key is absent; a stored value of another type throws.
		/// </summary>
		internal static T Get<T>(this StateBag bag, string key)
		{
			object value = bag[key];
			return value != null ? (T)value : default(T);
		}

		internal static void Set<T>(this StateBag bag, string key, T value)
		{
			bag[key] = value;
		}
	}
}
