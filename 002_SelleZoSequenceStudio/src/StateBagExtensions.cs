namespace SelleZo.Sequence.Studio
{
	using System.Web.UI;

	/// <summary>
	/// Typed view state access for the Studio's pages and controls (the callers' ViewState.Get&lt;T&gt;(key[, default])
	/// and ViewState.Set(key, value)): a missing or null entry reads the default; a value of another type throws.
	/// </summary>
	public static class StateBagExtensions
	{
		public static T Get<T>(this StateBag bag, string key)
		{
			object value = bag[key];
			return value != null ? (T)value : default(T);
		}

		public static T Get<T>(this StateBag bag, string key, T defaultValue)
		{
			object value = bag[key];
			return value != null ? (T)value : defaultValue;
		}

		public static void Set<T>(this StateBag bag, string key, object value)
		{
			bag[key] = value;
		}

		public static void Set(this StateBag bag, string key, object value)
		{
			bag[key] = value;
		}
	}
}
