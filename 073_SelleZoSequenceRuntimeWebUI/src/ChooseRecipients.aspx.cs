/*
 * Backs a popup for choosing recipients. It localizes and styles the page. On Save and Close it
 * serializes the picker's recipients into the RecHidden hidden field and registers a startup
 * script that hands them back. When the query string names a parent window, the script passes the
 * JSON plus the parent window, hidden field and text box names to closeTreeWindow; otherwise it
 * calls saveAndClose.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Web.Script.Serialization;
using System.Web.UI;
using SelleZo.Sequence.Client.Web;
using SelleZo.Sequence.Client.Web.UI.Controls;
using SelleZo.Sequence.Globalization;
using SelleZo.Sequence.Runtime.Web.UI.Themes;
using SelleZo.Sequence.Web.Security;
using SelleZo.Sequence.Web.Utility;

namespace SelleZo.Sequence.Runtime.Web.UI
{
	public partial class ChooseRecipients : RuntimeBasePage
	{
		/// <summary>
		/// Null or empty when the page was opened without a parentWindowName query value, which
		/// selects the plain saveAndClose branch in the click handler.
		/// </summary>
		private string ParentWindowName => Context.Request.QueryString["parentWindowName"];

	    /// <summary>
	    /// Replaces the RuntimeBasePage culture logic. base.InitializeCulture runs only in the
	    /// catch, so the signed-in user's stored culture is not consulted here, and with neither
	    /// culture nor uiculture in the query the default localization context is used.
	    /// </summary>
	    protected override void InitializeCulture()
		{
			string cultureCode = Request.QueryString["culture"];
			string uiCultureCode = Request.QueryString["uiculture"];

			try
			{
				if (string.IsNullOrEmpty(cultureCode) && string.IsNullOrEmpty(uiCultureCode))
				{
                    GlobalizationContext.Create(LocalizationContext.Create());
				}
				else
				{
                    GlobalizationContext.Create(cultureCode, LocalizationContext.Create(uiCultureCode));
				}
			}
			catch
			{
				base.InitializeCulture();
			}
		}

        protected override void OnPreRender(EventArgs e)
        {
            Title = AspGlobalResourceProvider.Instance.GetResourceString("ChooseRecipients");
            SaveAndCloseButton.Text = AspGlobalResourceProvider.Instance.GetResourceString("SaveAndClose");
            WindowTitleLabel.Text = AspGlobalResourceProvider.Instance.GetResourceString("ChooseRecipients");

            HeaderImage.ImageUrl = Client.Web.Utils.PathUtil.ThemePath + "WorkflowExplorer/ChooseRecipients/Images/choose.png";

            if (GlobalizationInfo.Current.IsRightToLeft)
            {
                ChooseRecipientsContent.CssClass = "sqChooseRecipient sqChooseRecipientRtl content";
            }

            base.OnPreRender(e);

            // The theme's explorer stylesheets are appended after the page's own two files, so
            // they are registered after them in the header.
            var provider = ThemeStyleSheetProviderFactory.GetThemeStylesheetsProvider(PathUtil.ThemeName);
            var stylesheets = new List<string> {
                Client.Web.Utils.PathUtil.ThemePath + "WorkflowExplorer/ChooseRecipients/default.css",
                Client.Web.Utils.PathUtil.ThemePath + "WorkflowExplorer/default.css"
            };

            stylesheets.AddRange(provider.GetWorkflowExplorerStylesheets());
            stylesheets.ForEach(RegisterStyleSheet);
        }

		protected void SaveAndCloseButton_Click(object sender, EventArgs e)
		{
            // With Visible false the picker is not rendered in this response.
            RecipientPicker.Visible = false;

			var serializer = new JavaScriptSerializer();
			// The converter decides the JSON shape of the recipient list, and the same JSON is
			// what the close script hands to the parent window.
			serializer.RegisterConverters(new JavaScriptConverter[]{ new RecipientListJavaScriptConverter()});

			RecHidden.Value = serializer.Serialize(RecipientPicker.Recipients);
			// Forces the update panel holding RecHidden to refresh, so the new value reaches the
			// browser on a partial postback.
			RecipientsFieldUpdatePanel.Update();


			if (!String.IsNullOrEmpty(ParentWindowName))
			{

				string parentWindowName = Context.Request.QueryString["parentWindowName"];
				string hiddenName = Context.Request.QueryString["hiddenName"];
				string textBoxName = Context.Request.QueryString["textBoxName"];


				// The arguments go into single-quoted JavaScript strings, so each one is first run
				// through AntiXss.JavaScriptEncode.
				var closeScript = new StringBuilder();
				closeScript.AppendFormat("closeTreeWindow('{0}', '{1}', '{2}', '{3}');",
								AntiXss.JavaScriptEncode(RecHidden.Value, false),
								AntiXss.JavaScriptEncode(parentWindowName, false),
								AntiXss.JavaScriptEncode(hiddenName, false),
								AntiXss.JavaScriptEncode(textBoxName, false));

				// The script runs in the browser once this response has loaded.
				ScriptManager.RegisterStartupScript(this, GetType(), "saveAndClose",
					closeScript.ToString(), true);

			}
			else
			{
				ScriptManager.RegisterStartupScript(this, GetType(), "saveAndClose", "saveAndClose();", true);
			}
		}
	}
}
