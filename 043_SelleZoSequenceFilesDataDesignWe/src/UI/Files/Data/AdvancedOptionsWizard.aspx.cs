/*
 * Runs a modal dialog page that edits one field's advanced conversion option. The option arrives
 * serialized in the request query, is deserialized on a load where view state holds no option, and
 * is kept in view state from then on. The page loads a kind-specific user control into a
 * placeholder, and that control registers itself back through IAdvancedOptionsEditor. On OK the
 * page asks the control to rebuild the converter, serializes the resulting option into
 * window.returnValue and closes the dialog. Cancel closes the dialog without setting a return
 * value.
 */
namespace SelleZo.Sequence.Files.Data.Design.Web.UI.Files.Data
{
    using System;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using SelleZo.Sequence.Design.Web.UI;
    using SelleZo.Sequence.Design.Web.UI.WebControls;

    /// <summary>
    /// The one-argument constructor prepares a dialog to open, with its page URL and a size of 560
    /// by 370 pixels. The two-argument constructor lets the dialog page read values back from its
    /// own request query.
    /// </summary>
    internal class AdvancedOptionsWizardOptions : ShowModalDialogOptions
    {
        public const string PageTitleKey = "pageTitle";
        public const string WizardTitleKey = "wzTitle";
        public const string IsActivityKey = "isActivity";
        public AdvancedOptionsWizardOptions(Control owner, string query) : base(owner, query) { }

        public AdvancedOptionsWizardOptions(Control owner)
            : base(owner)
        {
            Url = "~/Web/UI/Files/Data/AdvancedOptionsWizard.aspx";

            Width = Unit.Pixel(560);
            Height = Unit.Pixel(370);

            Scrollable = false;
            ShowStatusBar = false;
            ShowStatusBar = false;
        }

        /// <summary>
        /// Both titles are stored in the query string under their keys, so a caller sets them
        /// before opening the dialog and the dialog page reads them in Render.
        /// </summary>
        public string PageTitle
        {
            get { return QueryString[PageTitleKey]; }
            set { QueryString[PageTitleKey] = value; }
        }

        public string WizardTitle
        {
            get { return QueryString[WizardTitleKey]; }
            set { QueryString[WizardTitleKey] = value; }
        }
    }

    public class AdvancedOptionsWizard : SequencePage, IAdvancedOptionsEditor
    {
        private IAdvancedOptionsPropertiesEditor advancedOptionsPropertiesEditor;

        protected WizardForm WizardForm;
        protected WizardTemplatedPage AdvancedOptionsPage;

        /// <summary>
        /// For a page, Page is the page itself, so Editor.AdvancedOption reads and writes this
        /// page's own view-state entry.
        /// </summary>
        private IAdvancedOptionsEditor Editor { get { return (IAdvancedOptionsEditor)Page; } }

        private PlaceHolder AdvancedOptionsPlaceHolder { get { return AdvancedOptionsPage.FindControl<PlaceHolder>("AdvancedOptionsPlaceHolder"); } }

        public AdvancedOption AdvancedOption
        {
            // Because the option lives in view state, it survives the OK, Cancel and child-control
            // postbacks without the query being read again.
            get { return ViewState.Get<AdvancedOption>("AdvancedOption"); }
            set { ViewState.Set("AdvancedOption", value); }     
        }

        protected override bool IsAccessAllowed()
        {
            return IsLoggedIn();
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // The query is read only when view state holds no option. If the query value is blank,
            // the option stays null, and CreateChildControls then loads no options control.
            if (AdvancedOption == null)
            {
                AdvancedOptionsWizardOptions options = new AdvancedOptionsWizardOptions(this, Request.Url.Query);
                if (!string.IsNullOrWhiteSpace(options.Value))
                {
                    AdvancedOption = FieldTypeKindConverter.DeserializeConverter(options.Value);
                }
            }
        }

        protected override void Render(HtmlTextWriter writer)
        {
            // The title overrides are applied at render time, so they come from the current
            // request's query.
            AdvancedOptionsWizardOptions options = new AdvancedOptionsWizardOptions(this, Request.Url.Query);
            if (!String.IsNullOrEmpty(options.PageTitle))
            {
                Title = options.PageTitle;
            }
            if (!String.IsNullOrEmpty(options.WizardTitle))
            {
                WizardForm.ActivePage.Title = options.WizardTitle;
            }

            base.Render(writer);
        }

        /// <summary>
        /// The control choice is read through Editor.AdvancedOption, so it depends on the option
        /// already being set from the query or from view state when child controls are created.
        /// </summary>
        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            string userControlFormatString = "~/Web/UI/Files/Data/{0}AdvancedOptions.ascx";
            string optionType = string.Empty;

            // Only Boolean and the three date/time kinds get an options control; other kinds, and a
            // blank option, leave the placeholder empty. For example, Date loads
            // "~/Web/UI/Files/Data/DateAndTimeAdvancedOptions.ascx".
            switch (Editor.AdvancedOption?.FieldTypeKind)
            {
                case FieldTypeKind.Bool:
                    optionType = "Boolean";
                    break;
                case FieldTypeKind.Date:
                case FieldTypeKind.DateTime:
                case FieldTypeKind.Time:
                    optionType = "DateAndTime";
                    break;
            }

            // When no control is loaded, no editor registers itself, so OK returns the option
            // unchanged.
            if (!string.IsNullOrWhiteSpace(optionType))
            {
                var control = LoadControl(string.Format(userControlFormatString, optionType));
                AdvancedOptionsPlaceHolder.Controls.Add(control);
            }

            // Event handlers are not kept across requests, so they are attached again every time
            // the child controls are created.
            WizardForm.CancelButtonClick += OnWizardCancelButtonClick;
            WizardForm.OkButtonClick += OnWizardFormOkButtonClick;
        }
        
        /// <summary>
        /// The loaded options control calls this from its OnLoad. Only one editor is held, and the
        /// latest registration replaces any earlier one.
        /// </summary>
        void IAdvancedOptionsEditor.RegisterAdvancedOptionsPropertiesEditor(IAdvancedOptionsPropertiesEditor editor)
        {
            advancedOptionsPropertiesEditor = editor;
        }

        /// <summary>
        /// UpdateConverter must run first, because it replaces Editor.AdvancedOption with the
        /// option built from the form before that option is serialized. Response.End stops the rest
        /// of the page, so the browser receives only this closing script.
        /// </summary>
        private void OnWizardFormOkButtonClick(object sender, EventArgs e)
        {
            if (advancedOptionsPropertiesEditor != null)
                advancedOptionsPropertiesEditor.UpdateConverter();

            Response.Write("<html><head><script type=\"text/javascript\"><!--//\n");
            Response.Write("window.returnValue=");
            // The serialized option is written into the script as a JavaScript string value, which
            // becomes the dialog's return value.
            Response.Write(SelleZo.Sequence.Web.Utility.JsUtil.EncloseJsValueString(FieldTypeKindConverter.SerializeConverter(Editor.AdvancedOption)));
            Response.Write(";\n");
            Response.Write("top.closeDialog(window)\n");
            Response.Write("\n//-->\n</script></head><body></body></html>");
            Response.End();
        }

        /// <summary>
        /// Cancel sets no window.returnValue, so the caller gets no new option back.
        /// </summary>
        private void OnWizardCancelButtonClick(object sender, EventArgs e)
        {
            Response.Write("<html><head><script type=\"text/javascript\"><!--//\n");
            Response.Write("top.closeDialog(window)\n");
            Response.Write("\n//-->\n</script></head><body></body></html>");
            Response.End();
        }
    }
}
