using System;
using System.Configuration;
using System.Web.Configuration;
using SelleZo.Sequence.Forms.Core;

namespace SelleZo.Sequence.Forms.Utility
{
	/// <summary>
	/// Provides configuration utility functionalities for forms.
	/// </summary>
	static class FormConfigurationUtility
	{
		/// <summary>
		/// Gets the form control theme.
		/// </summary>
		/// <value>The form control theme.</value>
		internal static string FormControlTheme => WebConfigurationManager.AppSettings["SelleZo.Sequence.Forms.Web.UI.FormControl.Theme"];

        /// <summary>
        /// Theme used for the V8 form controls; it is null when the key is absent.
        /// </summary>
        internal static string FormControlThemeV8 => WebConfigurationManager.AppSettings["SelleZo.Sequence.Forms.Web.v8.UI.FormControl.Theme"];
      
        /// <summary>
        /// Gets the form control skin.
        /// </summary>
        /// <value>The form control skin.</value>
        internal static string FormControlSkin => WebConfigurationManager.AppSettings["SelleZo.Sequence.Forms.Web.UI.FormControl.Theme.Controls.Skin"];

        /// <summary>
        /// Skin used for the V8 form controls; it is null when the key is absent.
        /// </summary>
        internal static string FormControlSkinV8 => WebConfigurationManager.AppSettings["SelleZo.Sequence.Forms.Web.v8.UI.FormControl.Theme.Controls.Skin"];

        /// <summary>
        /// Gets the default compatibility level.
        /// </summary>
        /// <value>The default compatibility level.</value>
        internal static FormViewTemplateCompatibilityLevel DefaultCompatibilityLevel => FormViewTemplateCompatibilityLevel.V8;

		/// <summary>
		/// Gets the compatibility level.
		/// </summary>
		/// <value>The compatibility level.</value>
		internal static FormViewTemplateCompatibilityLevel CompatibilityLevel
		{
			get
			{
				// Only the value "V7", in any case, selects V7; a missing, empty or unknown value
				// falls back to V8. This reads ConfigurationManager while the theme settings read
				// WebConfigurationManager.
				if (String.Equals(ConfigurationManager.AppSettings["SelleZo.Sequence.Forms.Web.UI.FormControl.CompatibilityLevel"], "V7", StringComparison.OrdinalIgnoreCase))
					return FormViewTemplateCompatibilityLevel.V7;

				return DefaultCompatibilityLevel;
			}
		}
	}
}
