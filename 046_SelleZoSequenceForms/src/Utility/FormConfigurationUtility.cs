using System;
using System.Configuration;

using SelleZo.Sequence.Forms.Core;
using SelleZo.Sequence.Runtime;
using System.Web.Configuration;

namespace SelleZo.Sequence.Forms.Utility {
	/// <summary>
	/// Helper class that provides easy access to the form configuration settings.
	/// </summary>
	internal static class FormConfigurationUtility {
		/// <summary>
		/// Gets the default theme of the form control.
		/// </summary>
		internal static String FormControlTheme {
			// Each setting returns null when its app settings key is absent.
			get { return WebConfigurationManager.AppSettings["SelleZo.Sequence.Forms.Web.UI.FormControl.Theme"]; }
		}

		/// <summary>
		/// The v8 keys are separate from the older keys, so each compatibility level can use its
		/// own theme and skin.
		/// </summary>
		internal static String FormControlThemeV8 {
			get { return WebConfigurationManager.AppSettings["SelleZo.Sequence.Forms.Web.v8.UI.FormControl.Theme"]; }
		}

		/// <summary>
		/// Gets the default skin of the form control.
		/// </summary>
		internal static String FormControlSkin {
			get { return WebConfigurationManager.AppSettings["SelleZo.Sequence.Forms.Web.UI.FormControl.Theme.Controls.Skin"]; }
		}

		internal static String FormControlSkinV8 {
			get { return WebConfigurationManager.AppSettings["SelleZo.Sequence.Forms.Web.v8.UI.FormControl.Theme.Controls.Skin"]; }
		}

		internal static FormViewTemplateCompatibilityLevel DefaultCompatibilityLevel {
			get { return FormViewTemplateCompatibilityLevel.V8; }
		}

		/// <summary>
		/// Only the value "V7", in any letter case, selects V7. A missing, empty or unknown value
		/// falls back to the default, V8.
		/// </summary>
		internal static FormViewTemplateCompatibilityLevel CompatibilityLevel {
			get {
				// This reads ConfigurationManager, whereas the theme and skin read
				// WebConfigurationManager.
				if ( String.Equals( ConfigurationManager.AppSettings[ "SelleZo.Sequence.Forms.Web.UI.FormControl.CompatibilityLevel" ], "V7", StringComparison.OrdinalIgnoreCase ) ) {
					return FormViewTemplateCompatibilityLevel.V7;
				}
				return DefaultCompatibilityLevel;
			}
		}
	}
}
