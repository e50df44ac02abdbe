/*
 * Page and ScriptManager helpers that choose form resources by the compatibility level stored in
 * the page's Items. The level is stored and compared as the enum member's name, and V7 is assumed
 * when none is stored. V8 prefers the V8 theme stylesheet and the v8 script assembly; any other
 * value uses the older ones.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using SelleZo.Sequence.Forms.Core;
using SelleZo.Sequence.Forms.Utility;

namespace SelleZo.Sequence.Forms.Web.UI
{
    public static class ControlExtensions
    {
        const string CompatibilityLevelKey = "SelleZo.Sequence.Forms.Web.UI.FormControl.CompatibilityLevel";

        public static string GetCompatibilityLevel(this Page page)
        {
            // Contains is checked first so that a missing key yields V7 rather than null.
            if (page.Items.Contains(CompatibilityLevelKey))
            {
                return (string)page.Items[CompatibilityLevelKey];
            }
            else
            {
                return FormViewTemplateCompatibilityLevel.V7.ToString();
            }
        }

        public static string[] GetFormControlThemeCssReferences(this Page page)
        {
            string themeName;
            if (page.GetCompatibilityLevel() == FormViewTemplateCompatibilityLevel.V8.ToString())
            {
                themeName = FormConfigurationUtility.FormControlThemeV8;
                // When no V8 theme is set, the code falls through to the general theme below
                // instead of returning nothing.
                if (!String.IsNullOrEmpty(themeName))
                {
                    return new[] { page.ResolveUrl("~/Shared Resources/Components/Forms/Themes/" + themeName + "/layout.css") };
                }
            }

            themeName = FormConfigurationUtility.FormControlTheme;
            // There are three outcomes. V8 with a V8 theme returns only that theme's layout.css.
            // Otherwise, a general theme returns its layout.css plus the fix-up stylesheet. With
            // no theme, only the fix-up stylesheet is returned, so the array always has at least
            // one entry.
            if (!String.IsNullOrEmpty(themeName))
            {
                return new[] {
					page.ResolveUrl("~/Shared Resources/Components/Forms/Themes/" + themeName + "/layout.css"),
					page.ResolveUrl("~/Shared Resources/Styles/IE10RadControlFix.css?v=7.8.0.0")
				};
            }

			return new[] {
				page.ResolveUrl("~/Shared Resources/Styles/IE10RadControlFix.css?v=7.8.0.0")
			};
		}

		public static void RegisterRadScriptReferences(this ScriptManager scriptManager)
        {
            Page page = scriptManager.Page;
            // A script manager without a page is treated like any level other than V8.
            if (page != null && page.GetCompatibilityLevel() == FormViewTemplateCompatibilityLevel.V8.ToString())
            {
                scriptManager.Scripts.Add(new ScriptReference("SelleZo.Rad.Web.UI.Common.Core.js", "SelleZo.Rad.Web.UI.v8, Version=2016.1.113.0, Culture=neutral, PublicKeyToken=29ac1a93ec063d92"));
                scriptManager.Scripts.Add(new ScriptReference("SelleZo.Rad.Web.UI.Common.jQuery.js", "SelleZo.Rad.Web.UI.v8, Version=2016.1.113.0, Culture=neutral, PublicKeyToken=29ac1a93ec063d92"));
            }
            else
            {
                scriptManager.Scripts.Add(new ScriptReference("SelleZo.Rad.Web.UI.Common.Core.js", "SelleZo.Rad.Web.UI, Version=2012.03.1017.0, Culture=neutral, PublicKeyToken=29ac1a93ec063d92"));
                scriptManager.Scripts.Add(new ScriptReference("SelleZo.Rad.Web.UI.Common.jQuery.js", "SelleZo.Rad.Web.UI, Version=2012.03.1017.0, Culture=neutral, PublicKeyToken=29ac1a93ec063d92"));
            }

            // The shared jQuery include is registered in every case, after the two assembly
            // scripts.
            scriptManager.Scripts.Add(new ScriptReference("~/Shared Resources/js/jQuery/jQueryInclude.js"));
        }
    }
}
