/*
 * Hosts the in-process consumers list inside a wizard form that is opened as a modal dialog. On
 * the first request, the dialog options read from the page's query string can name the consumer to
 * preselect. OK passes the selected consumer name back to the opener as the dialog's return value
 * and closes the dialog; Cancel only closes it. Both handlers write a small complete HTML page and
 * end the response, so the normal page is never rendered after them.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Design.Web.UI.Tables;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.Web.Serialization;
using SelleZo.Sequence.Web.UI.Scripts;
using SelleZo.Sequence.Web.Utility;

namespace SelleZo.Sequence.Design.Web.UI.InProcessServiceConsumers
{
    using System.Globalization;

    public class InProcessListenersWizard : SystemDefinitionObjectWizard
    {
        protected WizardForm WizardForm;

        protected WizardTemplatedPage InProcessConsumersPage;

        /// <value>
        /// The wizard page.
        /// </value>
        private WizardTemplatedPage WizardPage
        {
            get
            {
                return (WizardTemplatedPage)WizardForm.ActivePage;
            }
        }

        private InProcessConsumersList InProcessConsumersList
        {
            get
            {
                // Found on the active wizard page by control id on each access.
                return WizardPage.FindControl<InProcessConsumersList>("InProcessConsumersList");
            }
        }

        private InProcessConsumersWizardOptions options;

        /// <summary>
        /// Gets the options.
        /// </summary>
        /// <value>
        /// The options.
        /// </value>
        private InProcessConsumersWizardOptions Options
        {
            get
            {
                // Built once per request from the query string and then cached in the field.
                if (options == null)
                {
                    options = new InProcessConsumersWizardOptions(this, Request.Url.Query);
                }
                return options;
            }
        }

        #region Page Methods

        /// <summary>
        /// Called by the ASP.NET page framework to notify server controls that use composition-based implementation to create any child controls they contain in preparation for posting back or rendering.
        /// </summary>
        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            WizardForm.OkButtonClick += OnOkButtonClick;
            WizardForm.CancelButtonClick += OnCancelButtonClick;
        }

        /// <summary>
        /// Raises the <see cref="E:System.Web.UI.Control.PreRender"></see> event.
        /// </summary>
        /// <param name="e">An <see cref="T:System.EventArgs"></see> object that contains the event data.</param>
        protected override void OnPreRender(EventArgs e)
        {
            var okButton = WizardPage.FindControl<Button>("Ok");
            this.RegisterControlOnClient(okButton);

            if (!Page.IsPostBack)
            {
                var options = new InProcessConsumersWizardOptions(this, Request.Url.Query);

                // A non-empty Value becomes the list's selected name before the list's own first
                // render binds it, so that consumer ends up preselected.
                if (!string.IsNullOrEmpty(Options.Value))
                {
                    this.InProcessConsumersList.SelectedDefinitionName = options.Value;
                }
            }

            base.OnPreRender(e);
        }

        #endregion

        #region ControlEvents

        private void OnOkButtonClick(object sender, EventArgs e)
        {
            const string script = "<html><head><script type=\"text/javascript\"><!--//\n" +
                         "window.returnValue=" + "{0}" + ";\n" +
                         "top.closeDialog(window)\n" + "\n//-->\n</script></head>" +
                         "<body></body></html>";

            // The selected name is enclosed as a JavaScript string and assigned to
            // window.returnValue before top.closeDialog closes the dialog. Response.End stops all
            // further processing of the page.
            Response.Write(string.Format(CultureInfo.InvariantCulture, script, JsUtil.EncloseJsValueString(InProcessConsumersList.SelectedDefinitionName)));
            Response.End();
        }

        private void OnCancelButtonClick(object sender, EventArgs e)
        {
            const string script = "<html><head><script type=\"text/javascript\"><!--//\n" +
                         "top.closeDialog(window)\n" +
                         "\n//-->\n</script></head>" +
                         "<body></body></html>";

            Response.Write(script);
            Response.End();
        }
        #endregion
    }
}
