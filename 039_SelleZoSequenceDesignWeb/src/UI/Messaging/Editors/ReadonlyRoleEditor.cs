/*
 * Read-only counterpart of the role combo box: it shows an ObsRecipient's organization role title
 * in a label and saves nothing. SetRole looks up the stored role name through the OBS service
 * obtained from the workflow runtime engine. Text calls EnsureChildControls so the label exists,
 * and it HTML-encodes values while HtmlEncode is true. OnClientFocus always reads as empty and
 * ignores assignments.
 */
using SelleZo.Sequence.Messaging;
using SelleZo.Sequence.Obs;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.Web.Security;
using System.ComponentModel;

namespace SelleZo.Sequence.Design.Web.UI.Messaging.Editors
{
    using Label = System.Web.UI.WebControls.Label;

    public class ReadonlyRoleEditor : RoleEditor
    {
        private Label label;

        [DefaultValue(true)]
        public bool HtmlEncode
        {
            // Kept in view state; it reads as true when never set.
            get { return ViewState.Get("HtmlEncode", true); }
            set { ViewState.Set("HtmlEncode", true); }
        }

        public string Text
        {
            get
            {
                EnsureChildControls();

                return label.Text;
            }
            set
            {
                EnsureChildControls();

                // Encoding happens on assignment, so the getter returns the already-encoded
                // string.
                label.Text = (HtmlEncode ? AntiXss.HtmlEncode(value) : value);
            }
        }

        public override string OnClientFocus
        {
            get
            {
                return string.Empty;
            }
            set
            {
            }
        }

        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            label = new Label();
            label.ID = "Label";
            label.Width = System.Web.UI.WebControls.Unit.Percentage(100);
            label.SkinID = "SecondaryInstructionInline";

            Controls.Add(label);

            ChildControlsCreated = true;
        }

        public override void SetRole(Recipient recipient)
        {
            Guard.ArgumentNotNull("recipient", recipient);
            Guard.ArgumentIsOfType("recipient", typeof(ObsRecipient), recipient);

            EnsureChildControls();

            var obsRecipient = (ObsRecipient)recipient;

            // With no role name, the label keeps its current text.
            if (!string.IsNullOrEmpty(obsRecipient.OrganizationRoleName))
            {
                var organizationRole = WorkflowRuntime.Engine.GetService<IObsService3>().GetOrganizationRoleByName(obsRecipient.OrganizationRoleName);

                if (organizationRole != null)
                {
                    Text = organizationRole.RoleTitle;
                }
                else
                {
                    // A name with no matching role is shown between question marks, for example
                    // "?Manager?".
                    Text = "?" + obsRecipient.OrganizationRoleName + "?";
                }
            }
        }

        /// <summary>
        /// Empty, so saving leaves the recipient's role name unchanged.
        /// </summary>
        public override void Save(Recipient recipient)
        {
        }
    }
}
