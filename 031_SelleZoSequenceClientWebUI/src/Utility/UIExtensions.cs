using System;
using System.Collections.Specialized;
using System.Web.UI;

namespace SelleZo.Sequence.Client.Web.UI
{
	/// <summary>
	/// Typed view state access, query string flags, and client variables naming controls (this
	/// part's own copy of the web helpers).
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

		internal static T Get<T>(this StateBag bag, string key, T defaultValue)
		{
			object value = bag[key];
			return value != null ? (T)value : defaultValue;
		}

		internal static void Set<T>(this StateBag bag, string key, T value)
		{
			bag[key] = value;
		}

		/// <summary>
		/// Reads the value of the key as a flag: "true"/"false" (any case), "1"/"0", "yes"/"no".
		/// False, with defaultValue as the result, when the key is absent or its value is none of
		/// these.
		/// </summary>
		internal static bool TryGetBoolean(this NameValueCollection values, string key, bool defaultValue, out bool result)
		{
			result = defaultValue;
			string value = values[key];
			if (string.IsNullOrEmpty(value))
				return false;

			if (string.Equals(value, "true", StringComparison.OrdinalIgnoreCase) || value == "1" || string.Equals(value, "yes", StringComparison.OrdinalIgnoreCase))
			{
				result = true;
				return true;
			}

			if (string.Equals(value, "false", StringComparison.OrdinalIgnoreCase) || value == "0" || string.Equals(value, "no", StringComparison.OrdinalIgnoreCase))
			{
				result = false;
				return true;
			}

			return false;
		}

		/// <summary>
		/// Declares a client variable named after the control's ID that holds its element, through
		/// the ScriptManager when the page has one (so partial postbacks declare it too); once per
		/// control.
		/// </summary>
		internal static void RegisterControlOnClient(this Control owner, Control control)
		{
			Page page = owner.Page;
			if (page == null)
				return;

			string key = "register" + control.ClientID + "OnClient";
			string script = string.Concat("var ", control.ID, " = document.getElementById('", control.ClientID, "');\n");
			if (ScriptManager.GetCurrent(page) != null)
			{
				ScriptManager.RegisterStartupScript(page, typeof(Control), key, script, true);
			}
			else
			{
				page.ClientScript.RegisterStartupScript(typeof(Control), key, script, true);
			}
		}
	}
}
