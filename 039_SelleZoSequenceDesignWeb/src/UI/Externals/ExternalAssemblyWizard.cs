using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Business.Externals;
using SelleZo.Sequence.Design.Services;
using SelleZo.Sequence.Design.Utils;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.Externals;
using SelleZo.Sequence.Properties;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.Web.Utility;

namespace SelleZo.Sequence.Design.Web.UI.Externals
{
    /// <summary>
    /// Represents an external assembly object wizard.
    /// </summary>
    public class ExternalAssemblyWizard : SystemDefinitionObjectWizard
    {
        protected WizardForm WizardForm;
        protected WizardTemplatedPage CreateNewExternalAssemblyPage;

        #region Properties

        /// <summary>
        /// Gets the wizard page.
        /// </summary>
        private WizardTemplatedPage WizardPage
        {
            get
            {
                // The cast assumes the active page is a WizardTemplatedPage; any other page type
                // throws InvalidCastException here.
                return (WizardTemplatedPage)WizardForm.ActivePage;
            }
        }

        /// <summary>
        /// The wizard options.
        /// </summary>
        private ExternalAssemblyWizardOptions options;

        /// <summary>
        /// Gets the wizard options.
        /// </summary>
        private ExternalAssemblyWizardOptions Options
        {
            get
            {
                if (options == null)
                {
                    // Built lazily on first use from the current request's query string, so later
                    // reads see the same parsed options.
                    this.options = new ExternalAssemblyWizardOptions(this, Request.Url.Query);
                }

                return options;
            }
        }

        /// <summary>
        /// Gets the external assembly editor control.
        /// </summary>
        private ExternalAssemblyEditor ExternalAssemblyEditor
        {
            get
            {
                return WizardPage.FindControl<ExternalAssemblyEditor>("ExternalAssemblyEditor");
            }
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Raises the <see cref="Control.OnLoad"/> event.
        /// </summary>
        /// <param name="e">An <see cref="EventArgs" /> that contains the event data.</param>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // Handlers are attached on every load, postbacks included, because event wiring is not
            // kept between requests.
            this.WizardForm.CancelButtonClick += OnCancelButtonClick;
            this.WizardForm.OkButtonClick += OnOkButtonClick;
        }

        /// <summary>
        /// Raises the <see cref="E:PreRender" /> event.
        /// </summary>
        /// <param name="e">An <see cref="EventArgs" /> object that contains the event data.</param>
        protected override void OnPreRender(EventArgs e)
        {
            // The definition is pushed into the editor only on the first request; on postback the
            // editor keeps the user's edits instead of being reloaded.
            if (!Page.IsPostBack)
            {
                var editor = ExternalAssemblyEditor;

                if (!Options.IsNew)
                {
                    // A missing definition leaves the editor's Definition untouched rather than
                    // failing.
                    var def = ExternalAssemblyDefinition.GetExternalService(this, Options.ExternalAssemblyDefinitionId);

                    if (def != null)
                    {
                        // A clone is edited so that changes stay off the instance returned by
                        // GetExternalService until Save succeeds.
                        editor.Definition = (ExternalAssemblyDefinition)def.Clone();
                    }
                }

                editor.IsNew = Options.IsNew;
            }

            base.OnPreRender(e);
        }

        private void OnOkButtonClick(object sender, EventArgs e)
        {
            // Returns without saving or closing, so the dialog stays open and shows the validation
            // messages.
            if (!Page.IsValid)
            {
                return;
            }

            try
            {
                var editor = ExternalAssemblyEditor;
                editor.Save();

                // The response is replaced with a bare script page that hands the saved Id back to
                // the opener and closes the dialog.
                Response.Write("<html><head><script type=\"text/javascript\"><!--//\n");

                // Return value.
                Response.Write("window.returnValue=");
                // The Id is passed through EncloseJsValueString so it is written as a quoted
                // script string.
                Response.Write(JsUtil.EncloseJsValueString(editor.Definition.Id.ToString()));
                Response.Write(";\n");

                Response.Write("top.closeDialog(window)\n");

                Response.Write("\n//-->\n</script></head><body></body></html>");
                // Response.End raises ThreadAbortException, which is caught and ignored below so
                // that a normal end of response is not shown as an error.
                Response.End();
            }
            catch (System.Threading.ThreadAbortException)
            {
            }
            catch (Exception ex)
            {
                // Any save failure is shown to the user and the dialog stays open.
                this.GetService<IUIService>().ShowError(ex);
            }
        }

        private void OnCancelButtonClick(object sender, EventArgs e)
        {
            // Closes the dialog without setting window.returnValue, so the opener gets no Id back.
            Response.Write("<html><head><script type=\"text/javascript\"><!--//\n");

            Response.Write("top.closeDialog(window)\n");

            Response.Write("\n//-->\n</script></head><body></body></html>");
            Response.End();
        }

        #endregion
    }

    /// <summary>
    /// Represents external assembly wizard options.
    /// </summary>
    public class ExternalAssemblyWizardOptions : ShowModalDialogOptions
    {
        /// <summary>
        /// Specifies whether the external assembly is new.
        /// </summary>
        public const string IsNewKey = "isNew";

        /// <summary>
        /// Initializes a new instance of the <see cref="ExternalAssemblyWizardOptions" /> class.
        /// </summary>
        /// <param name="owner">The owner.</param>
        /// <param name="query">The query.</param>
        public ExternalAssemblyWizardOptions(Control owner, string query)
            : base(owner, query)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ExternalAssemblyWizardOptions" /> class.
        /// </summary>
        /// <param name="owner">The owner.</param>
        public ExternalAssemblyWizardOptions(Control owner)
            : base(owner)
        {
            // This constructor is used by callers that open the wizard; the query-string
            // constructor is used by the wizard page itself to read its options back.
            this.Url = "~/Web/UI/Externals/ExternalAssemblyWizard.aspx";
            this.Width = Unit.Pixel(580);
            this.Height = Unit.Pixel(580);
            this.Scrollable = false;
            this.ShowStatusBar = false;
            this.ShowStatusBar = false;
        }

        /// <summary>
        /// Gets the external assembly definition Id.
        /// </summary>
        public Guid ExternalAssemblyDefinitionId
        {
            get
            {
                var result = Guid.Empty;
                // An unparsable or missing Value leaves the result at Guid.Empty.
                GuidUtil.TryParse(Value, out result);
                return result;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the external assembly is new.
        /// </summary>
        public bool IsNew
        {
            get
            {
                // Only the exact value "1" counts as true; a missing key or any other value reads
                // as false.
                return this.QueryString[IsNewKey] == "1";
            }
            set
            {
                if (value)
                {
                    this.QueryString[IsNewKey] = "1";
                }
                else
                {
                    // False is stored by removing the key, not by writing "0", so the query string
                    // stays shorter.
                    this.QueryString.Remove(IsNewKey);
                }
            }
        }
    }
}
