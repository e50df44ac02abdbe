/*
 * Read-only counterpart of the hierarchy combo box: it shows an ObsRecipient's escalation level in
 * a label and saves nothing. Text calls EnsureChildControls so the label exists, and it
 * HTML-encodes values while HtmlEncode is true. OnClientFocus always reads as empty and ignores
 * assignments, since the label has no focusable input.
 */
using SelleZo.Sequence.Messaging;
using SelleZo.Sequence.Obs;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.Web.Security;
using System;
using System.ComponentModel;
using System.Web.UI.WebControls;

namespace SelleZo.Sequence.Design.Web.UI.Messaging.Editors
{
    using Label = System.Web.UI.WebControls.Label;

    [Serializable]
    public class ReadonlyHierarchyEditor : HierarchyEditor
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

        public override void SetHierarchy(Recipient recipient)
        {
            Guard.ArgumentNotNull("recipient", recipient);
            Guard.ArgumentIsOfType("recipient", typeof(ObsRecipient), recipient);

            EnsureChildControls();

            var obsRecipient = (ObsRecipient)recipient;

            // NotSet shows as an empty label; any other level shows its enum member name.
            Text = obsRecipient.EscalationLevel == EscalationLevel.NotSet ? string.Empty : obsRecipient.EscalationLevel.ToString();
        }

        /// <summary>
        /// Empty, so saving leaves the recipient's level unchanged.
        /// </summary>
        public override void Save(Recipient recipient)
        {
        }
    }
}
