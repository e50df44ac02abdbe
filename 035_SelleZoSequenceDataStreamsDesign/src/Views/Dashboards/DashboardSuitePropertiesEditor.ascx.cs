/*
 * Edits a dashboard suite's name, alias, description, container and authorization policy on a
 * wizard page, and SaveTo writes these values back to the component. The wizard form and the
 * templated page holding the fields are found by walking up the parent chain and cached on first
 * use. On the first request for an existing stream, PreRender copies the component into the
 * fields. Every render then defaults an empty container to Default and enables the container and
 * policy fields only when hot operations are installed. A server validator rejects a name already
 * used in the same container, and SaveTo writes only after the page validates.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Rad.Web.UI;
using SelleZo.Sequence.DataStreams.Design.Utils;
using SelleZo.Sequence.DataStreams.Runtime;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.Security.AccessControl;
using SelleZo.Sequence.Utility;

using TextBox = System.Web.UI.WebControls.TextBox;
using WizardPage = SelleZo.Sequence.Design.Web.UI.WebControls.WizardPage;

namespace SelleZo.Sequence.DataStreams.Design.Views.Dashboards
{
    public partial class DashboardSuitePropertiesEditor : ComponentDesignerWizardView<DataStream>
    {
        #region Private Fields

        /// <summary>
        /// Caches for the lazily resolved ancestors; each stays null until its property is first
        /// read.
        /// </summary>
        private WizardForm wizardForm;
        private WizardTemplatedPage currentPage;

        #endregion Private Fields

        #region Protected Properties

        protected WizardForm WizardForm
        {
            get
            {
                if (wizardForm == null)
                {
                    // Resolved once; if no ancestor is a WizardForm this stays null and the walk
                    // repeats on every read.
                    wizardForm = GetWizardForm(this);
                }

                return wizardForm;
            }
        }

        protected WizardTemplatedPage CurrentPage
        {
            get
            {
                if (currentPage == null)
                {
                    currentPage = GetCurrentTemplatePage(this);
                }

                return currentPage;
            }
        }

        #endregion Protected Properties

        #region Private Methods

        /// <summary>
        /// Recursively checks the control itself and then each parent in turn, returning the
        /// nearest WizardForm, or null once the top of the control tree is reached.
        /// </summary>
        private WizardForm GetWizardForm(Control control)
        {
            if (control is WizardForm)
            {
                return control as WizardForm;
            }

            if (control.Parent == null)
            {
                return null;
            }

            return GetWizardForm(control.Parent);
        }

        /// <summary>
        /// Same upward walk as GetWizardForm, but for the nearest WizardTemplatedPage.
        /// </summary>
        private WizardTemplatedPage GetCurrentTemplatePage(Control control)
        {
            if (control is WizardTemplatedPage)
            {
                return control as WizardTemplatedPage;
            }

            if (control.Parent == null)
            {
                return null;
            }

            return GetCurrentTemplatePage(control.Parent);
        }

        #endregion Private Methods

        #region Protected Methods

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // Read once per render; it drives both the Enabled state and the CSS class below.
            bool isHotOperations = DataStreamDesignUtil.IsHotOperationsInstalled();
            TextBox textDashboardContainerTextbox = ((WizardPage)CurrentPage).FindControl<TextBox>("DashboardContainerTextbox");
            // The policy combo is taken from the wizard's first page, not from CurrentPage.
            RadComboBox authorizationPolicyComboBox = WizardForm.WizardPages[0].FindControl<RadComboBox>("AuthorizationPolicyCombo");
            Label authorizationPolicyMainLabel = WizardForm.WizardPages[0].FindControl<Label>("AuthorizationPolicyMainLabel");
            Label authorizationPolicySecondaryLabel = WizardForm.WizardPages[0].FindControl<Label>("AuthorizationPolicySecLabel");
            Label containerMainLabel = WizardForm.WizardPages[0].FindControl<Label>("ContainerPanelMainLabel");
            Label containerSecondaryLabel = WizardForm.WizardPages[0].FindControl<Label>("ContainerPanelSecLabel");

            if (!IsPostBack)
            {
                TextBox textBoxDataStreamName = ((WizardPage)CurrentPage).FindControl<TextBox>("DashboardSuiteNameTextBox");
                TextBox textBoxDataStreamAlias = ((WizardPage)CurrentPage).FindControl<TextBox>("DashboardSuiteAliasTextBox");
                TextBox textBoxDataStreamDescription = ((WizardPage)CurrentPage).FindControl<TextBox>("DashboardSuiteDescriptionTextArea");

                // Values are copied only if all four text boxes were found; the combo box is not
                // part of this check.
                bool areValidControls = textBoxDataStreamName != null;
                areValidControls &= textBoxDataStreamAlias != null;
                areValidControls &= textBoxDataStreamDescription != null;
                areValidControls &= textDashboardContainerTextbox != null;

                // Only when editing an existing stream, marked by a non-empty dataStreamId query
                // value, and only on the first request, so posted-back edits are not overwritten.
                if (!String.IsNullOrEmpty(Request.QueryString.Get("dataStreamId")) && areValidControls)
                {
                    textBoxDataStreamName.Text = Component.Name;
                    textBoxDataStreamAlias.Text = Component.Alias;
                    textBoxDataStreamDescription.Text = Component.Description;
                    textDashboardContainerTextbox.Text = Component.Container;
                    authorizationPolicyComboBox.SelectedValue = DataStreamDesignUtil.GetAuthorizationPolicyItemName(Component.AuthorizationPolicies);
                }
            }


            // Runs on every render, so a container the user cleared is shown as Default again.
            if (String.IsNullOrEmpty(textDashboardContainerTextbox.Text))
            {
                textDashboardContainerTextbox.Text = "Default";
            }

            textDashboardContainerTextbox.Enabled = isHotOperations;
            authorizationPolicyComboBox.Enabled = isHotOperations;

            // Appends the negated flag as text: without hot operations the class ends in
            // LabelDisabledTrue, with them in LabelDisabledFalse.
            textDashboardContainerTextbox.CssClass = "textbox twoThirdsSize LabelDisabled" + ((!isHotOperations).ToString());

            // Uses the designer-generated fields directly, unlike the FindControl lookups above.
            this.RegisterControlOnClient(DashboardSuiteNameTextBox);
            this.RegisterControlOnClient(DashboardSuiteAliasTextBox);
            this.RegisterControlOnClient(DashboardContainerTextbox);

        }

        private AuthorizationPolicy GetAuthorizationPolicy(string name, string policy)
        {
            return DataStreamDesignUtil.GetAuthorizationPolicy(name, policy);
        }

        /// <summary>
        /// Server validation of the name field. When editing an existing stream, leaving both name
        /// and container unchanged (compared case-insensitively) passes. Otherwise the check fails
        /// if any defined data stream has the same name in the same container. Example: with a
        /// stream Sales in container Default, a new entry sales in default fails, while Sales in
        /// Archive passes.
        /// </summary>
        protected void ValidateExistingDashboardSuiteName(object source, ServerValidateEventArgs args)
        {
            try
            {
                TextBox textBox = ((WizardPage)CurrentPage).FindControl<TextBox>("DashboardSuiteNameTextBox");
                TextBox textUploadName = ((WizardPage)CurrentPage).FindControl<TextBox>("DashboardContainerTextbox");
                // If the name box is not found, args.IsValid is left as it was passed in.
                if (textBox != null)
                {
                    if (!String.IsNullOrEmpty(Request.QueryString.Get("dataStreamId")) && String.Equals(textBox.Text, Component.Name, StringComparison.OrdinalIgnoreCase)
                        && String.Equals(textUploadName.Text, Component.Container, StringComparison.OrdinalIgnoreCase))
                    {
                        args.IsValid = true;
                    }
                    else
                    {
                        // A missing definition service counts as a failed check rather than a
                        // pass.
                        IDataStreamDefinitionService definitionService = GetService<IDataStreamDefinitionService>();
                        args.IsValid = definitionService != null && !definitionService.DataStreams.Any(dp => String.Equals(dp.Name, textBox.Text, StringComparison.OrdinalIgnoreCase)
                            && String.Equals(dp.Container, textUploadName.Text, StringComparison.OrdinalIgnoreCase)
                        );
                    }
                }
            }
            catch (Exception)
            {
                // Any exception raised during the lookup is reported as a validation failure.
                args.IsValid = false;
            }
        }

        #endregion Protected Methods

        #region Wizard Component Members

        public override WizardForm Wizard
        {
            get { return WizardForm; }
        }

        /// <summary>
        /// Copies the field values into Component; returns without changes when page validation
        /// failed.
        /// </summary>
        public override void SaveTo(DataStream component)
        {
            if (!Page.IsValid)
            {
                return;
            }

            TextBox textBoxDashboardSuiteName = ((WizardPage)CurrentPage).FindControl<TextBox>("DashboardSuiteNameTextBox");
            TextBox textBoxDashboardSuiteAlias = ((WizardPage)CurrentPage).FindControl<TextBox>("DashboardSuiteAliasTextBox");
            TextBox textBoxDashboardSuiteDescription = ((WizardPage)CurrentPage).FindControl<TextBox>("DashboardSuiteDescriptionTextArea");
            TextBox textDashboardContainerTextbox = ((WizardPage)CurrentPage).FindControl<TextBox>("DashboardContainerTextbox");

            RadComboBox authorizationPolicyComboBox = WizardForm.WizardPages[0].FindControl<RadComboBox>("AuthorizationPolicyCombo");

            Component.Name = textBoxDashboardSuiteName.Text;
            Component.Alias = textBoxDashboardSuiteAlias.Text;
            Component.Description = textBoxDashboardSuiteDescription.Text;
            // A blank or whitespace-only container is saved as Default, matching the value
            // OnPreRender shows.
            Component.Container = String.IsNullOrWhiteSpace(textDashboardContainerTextbox.Text) ? "Default" : textDashboardContainerTextbox.Text;


            // Existing policies are replaced by exactly one, built from the new name and the
            // selected combo value.
            Component.AuthorizationPolicies.Clear();
            AuthorizationPolicy policy = GetAuthorizationPolicy(textBoxDashboardSuiteName.Text, authorizationPolicyComboBox.SelectedValue);
            Component.AuthorizationPolicies.Add(policy);
        }

        #endregion Wizard Component Members
    }
}
