using System.Configuration;
using System.Web;
using System.Web.Configuration;
using SelleZo.Sequence.Forms.Core;

namespace SelleZo.Sequence.Forms.Utility
{
	/// <summary>
	/// Reads form theme, skin and compatibility settings from appSettings; each property returns
	/// null when its key is missing.
	/// </summary>
	internal static class FormConfigurationUtility
	{
		#region Utility methods
		/// <summary>
		/// Gets the form control theme.
		/// </summary>
		/// <value>
		/// The form control theme.
		/// </value>
		internal static string FormControlTheme
		{
			get
			{
				return WebConfigurationManager.AppSettings["SelleZo.Sequence.Forms.Web.UI.FormControl.Theme"];
			}
		}

		/// <summary>
		/// Gets the form control theme v8.
		/// </summary>
		/// <value>
		/// The form control theme v8.
		/// </value>
		internal static string FormControlThemeV8
		{
			get
			{
				return WebConfigurationManager.AppSettings["SelleZo.Sequence.Forms.Web.v8.UI.FormControl.Theme"];
			}
		}

		/// <summary>
		/// Gets the form control skin.
		/// </summary>
		/// <value>
		/// The form control skin.
		/// </value>
		internal static string FormControlSkin
		{
			get
			{
				return WebConfigurationManager.AppSettings["SelleZo.Sequence.Forms.Web.UI.FormControl.Theme.Controls.Skin"];
			}
		}

		/// <summary>
		/// Gets the form control skin v8.
		/// </summary>
		/// <value>
		/// The form control skin v8.
		/// </value>
		internal static string FormControlSkinV8
		{
			get
			{
				return WebConfigurationManager.AppSettings["SelleZo.Sequence.Forms.Web.v8.UI.FormControl.Theme.Controls.Skin"];
			}
		}

		/// <summary>
		/// Gets the default compatibility level.
		/// </summary>
		/// <value>
		/// The default compatibility level.
		/// </value>
		internal static FormViewTemplateCompatibilityLevel DefaultCompatibilityLevel
		{
			get
			{
				return FormViewTemplateCompatibilityLevel.V8;
			}
		}

		/// <summary>
		/// Gets the compatibility level.
		/// </summary>
		/// <value>
		/// The compatibility level.
		/// </value>
		internal static FormViewTemplateCompatibilityLevel CompatibilityLevel
		{
			get
			{
				string compatibilitySetting = ConfigurationManager.AppSettings["SelleZo.Sequence.Forms.Web.UI.FormControl.CompatibilityLevel"];
				// Only the value "V7" (any case) selects V7; a missing, empty or unknown value
				// gives the default.
				if (string.Equals(compatibilitySetting, "V7", System.StringComparison.OrdinalIgnoreCase))
				{
					return FormViewTemplateCompatibilityLevel.V7;
				}

				// Currently V8, so V8 is the result unless V7 is set explicitly.
				return DefaultCompatibilityLevel;
			}
		}
		#endregion
	}
}
