/*
 * Runs a popup page where the user picks recipients and sends them back to the window that opened
 * it. InitializeCulture sets the globalization context from the culture and uiculture query
 * values. OnPreRender fills in the localized texts, the header image, right-to-left styling and
 * the theme stylesheets. SaveAndCloseButton_Click serializes the picker's recipients to JSON in a
 * hidden field and registers a startup script that hands them to the opener. The query string sets
 * the culture, and through parentWindowName, hiddenName and textBoxName it decides which client
 * function receives the result.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Text;

using System.Web.Script.Serialization;


using SelleZo.Sequence.Web.UI;
using SelleZo.Sequence.Web;
using SelleZo.Sequence.Client.Web.UI.Controls;
using SelleZo.Sequence.Web.Utility;
using SelleZo.Sequence.Design.Web.UI.Administration;
using SelleZo.Sequence.Globalization;
using SelleZo.Sequence.Client.Web;
using SelleZo.Sequence.Client.Web.Utils;
using SelleZo.Sequence.Groups;
using SelleZo.Sequence.Web.Security;
using SelleZo.Sequence.Client.Organization;
using SelleZo.Sequence.Studio.Themes;
using SelleZo.Sequence;

namespace SelleZo.Sequence.Studio.Modules.WFDebug
{
    public class ChooseRecipients : AdministrationSecuredPage
    {
        protected System.Web.UI.WebControls.Image HeaderImage;
        protected System.Web.UI.WebControls.Label WindowTitleLabel;
        protected System.Web.UI.WebControls.Panel ChooseRecipientsContent;
        protected System.Web.UI.UpdatePanel UpdatePanel;
        protected RecipientPicker RecipientPicker;
        protected System.Web.UI.UpdatePanel RecipientsFieldUpdatePanel;
        protected System.Web.UI.WebControls.HiddenField RecHidden;
        protected System.Web.UI.WebControls.Button SaveAndCloseButton;
        protected System.Web.UI.UpdateProgress UpdateProgress1;

        /// <summary>
        /// Null when the query string has no parentWindowName; the save handler uses this to choose
        /// between the closeTreeWindow call and the plain saveAndClose call.
        /// </summary>
        private string ParentWindowName
        {
            get { return this.Context.Request.QueryString["parentWindowName"]; }
        }

        protected override void InitializeCulture()
        {            
            var culture = Request.QueryString["culture"];
            var uiculture = Request.QueryString["uiculture"];

            try
            {
                // The default localization context is used only when both values are missing or
                // empty; if just one is given, the other is passed on as it is, possibly null. Any
                // exception from either Create call falls back to the base page's culture
                // handling.
                if ( (String.IsNullOrEmpty(culture)) && (String.IsNullOrEmpty(uiculture)) )
                {
                    GlobalizationContext.Create(LocalizationContext.Create());
                }
                else
                {
                    GlobalizationContext.Create(culture, LocalizationContext.Create(uiculture) );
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

            this.HeaderImage.ImageUrl = SelleZo.Sequence.Client.Web.Utils.PathUtil.ThemePath + "WorkflowExplorer/ChooseRecipients/Images/choose.png";

            // This replaces the whole CSS class list, so the right-to-left variant must repeat
            // sqChooseRecipient and content.
            if (GlobalizationInfo.Current.IsRightToLeft)
            {
                this.ChooseRecipientsContent.CssClass = "sqChooseRecipient sqChooseRecipientRtl content";
            }

            base.OnPreRender(e);

            // Stylesheets are registered in list order: the page's own sheet, then the workflow
            // explorer base sheet, then whatever the current theme's provider adds.
            var styleSheetProvider = ThemeStyleSheetProviderFactory.GetThemeStylesheetsProvider(SelleZo.Sequence.Web.Utility.PathUtil.ThemeName);

            var styles = new List<string> { SelleZo.Sequence.Client.Web.Utils.PathUtil.ThemePath + "WorkflowExplorer/ChooseRecipients/default.css", SelleZo.Sequence.Client.Web.Utils.PathUtil.ThemePath + "WorkflowExplorer/default.css" };          
            styles.AddRange(styleSheetProvider.GetWorkflowExplorerStylesheets());           
            styles.ForEach(RegisterStyleSheet);
        }

        protected void SaveAndCloseButton_Click(object sender, EventArgs e)
        {
            // The picker is hidden before its Recipients are read, so after saving, the result
            // reaches the client only through RecHidden.
            RecipientPicker.Visible = false;

            var serializer = new JavaScriptSerializer();
            // The custom converter sets the JSON shape of the recipient list, and the client-side
            // function that receives it must parse that same shape.
            serializer.RegisterConverters(new[] { new RecipientListJavaScriptConverter() });
            RecHidden.Value = serializer.Serialize(RecipientPicker.Recipients);
            // Refreshing this update panel puts the new hidden-field value into the partial
            // postback response.
            RecipientsFieldUpdatePanel.Update();            

            if (!string.IsNullOrEmpty(ParentWindowName))
            {
                var name = this.Context.Request.QueryString["parentWindowName"];
                var hiddenName = this.Context.Request.QueryString["hiddenName"];
                var userDisplayName = this.Context.Request.QueryString["textBoxName"];
                var script = new StringBuilder();


                // Every argument is JavaScript-encoded because it sits inside a single-quoted
                // literal, and three of them come straight from the request. For example, with
                // parentWindowName=main the script becomes closeTreeWindow('<json>', 'main',
                // '<hiddenName>', '<textBoxName>');.
                script.AppendFormat("closeTreeWindow('{0}', '{1}', '{2}', '{3}');", AntiXss.JavaScriptEncode(RecHidden.Value, false), AntiXss.JavaScriptEncode(name, false), AntiXss.JavaScriptEncode(hiddenName, false), AntiXss.JavaScriptEncode(userDisplayName, false));
                // Both branches use the same key, saveAndClose, and only one of them runs per
                // click, so exactly one script is registered.
                ScriptManager.RegisterStartupScript(this, this.GetType(), "saveAndClose", script.ToString(), true);
            }
            else
            {
                ScriptManager.RegisterStartupScript(this, this.GetType(), "saveAndClose", "saveAndClose();", true);
            }
        }
    }
}
