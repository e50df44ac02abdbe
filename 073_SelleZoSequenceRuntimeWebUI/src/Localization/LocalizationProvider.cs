/*
 * Gives static access to RsManager lookups. It also defines RsCollection, a serializable bag of
 * localized strings keyed by resource key.
 */
using System;
using SelleZo.Sequence.Runtime.Web.UI.Localization;

namespace SelleZo.Sequence.Runtime.Web.UI.Localization
{
	internal static class LocalizationProvider
	{
		internal static string GetString(string key)
		{
			return RsManager.GetString(key);
		}
			
		internal static RsCollection GetStrings(string[] keys)
		{
			var items = new RsCollection();
			foreach (var key in keys)
			{
				items.Add(key);
			}
			return items;
		}
	}

	[Serializable]
	public class RsCollection : PropertyBag<string,string>
	{
		public RsCollection() : base()
		{
		}

		public void  Add(string key)
		{
 			// Stores the localized text under its own key.
 			Add(key,LocalizationProvider.GetString(key));
	    }

		protected override object ValueInspector(string key, string val)
		{
			// A key with null or empty text maps to the key itself; for example, an untranslated
			// "Save" yields "Save".
			if (string.IsNullOrEmpty(val))
			{
				return key;
			}
			return base.ValueInspector(key, val);
		}
	}
}
