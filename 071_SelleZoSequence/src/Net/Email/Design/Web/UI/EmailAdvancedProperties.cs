/*
 * Designer view for an email message's sender, priority condition and custom headers. The header
 * list lives in ViewState: it is seeded once from Email.Headers and replaced when the headers
 * dialog posts its result back as Base64 through a hidden field with the "LoadHeaders" argument.
 * OnPreRender loads the textboxes from Email on the first render and sets Initialized. SaveTo
 * copies everything back into an EmailMessage only after that has happened.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reflection;
using System.Security.AccessControl;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

using SelleZo.Sequence.Design.Web;
using SelleZo.Sequence.Extensions;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Design.Web.UI.Expressions;
using SelleZo.Sequence.Expressions;
using SelleZo.Sequence.Utilities;

namespace SelleZo.Sequence.Net.Email.Design.Web.UI
{
    public partial class EmailAdvancedProperties : EmailDesignerView, IPostBackEventHandler
    {

        #region Properties
        /// <summary>
        /// Gets the header collection.
        /// </summary>
        /// <value>The header collection.</value>
        protected List<EmailHeader> HeaderCollection
        {
            get 
            {
                // EnsureHeaders reads Email.Headers only when the ViewState entry is missing.
                // After the first access, the ViewState list is the source, not the message.
                EnsureHeaders();
                return ViewState.Get<List<EmailHeader>>("HeaderCollection"); 
            }
        }
        #endregion

        #region Method
        /// <summary>
        /// Save properties in <paramref name="message"/>.
        /// </summary>
        /// <param name="message">The message.</param>
        public override void SaveTo(EmailMessage message)
        {
            // Skipped until OnPreRender has loaded the controls from Email, so an unrendered view
            // leaves the message unchanged.
            if (Initialized)
            {
                message.Headers.Clear();
                foreach (var header in this.HeaderCollection)
                {
                    message.Headers.Add(header);
                }
                message.From = SqExpression.Object(this.FromTextBox.Text);
                message.Priority = this.highPrioirtyCheckBox.Checked ? EmailPriority.High : EmailPriority.Normal;
                // The condition is written only for High priority. For Normal, the message's
                // existing PriorityCondition is not touched.
                if (message.Priority == EmailPriority.High)
                {
                    message.PriorityCondition = new EmailPriorityCondition() { HighCondition = SqExpression.Object(this.highPriorityTextBox.Text) };
                }
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            // Registering these lets client script refer to them by name, as the checkbox onclick
            // and the header dialog callback below do.
            this.RegisterControlOnClient(this.hedaerValueHidden);
            this.RegisterControlOnClient(this.headerMessageButton);
            this.RegisterControlOnClient(this.highPriorityTextBox);
            this.RegisterControlOnClient(this.highPriorityExpressionButton);

            // Loading from Email only once keeps the values the user changed on later postbacks.
            if (!Initialized)
            {
                this.SetAdvancedMessageData();
                Initialized = true;
            }

            RegisterMessageWizards();

            // Readonly rather than disabled, so the value the wizard writes in is still posted
            // back even though the user cannot type into it.
            this.highPriorityTextBox.Attributes.Add("readonly", "readonly");

            this.highPrioirtyCheckBox.Attributes.Add("onclick", "highPriorityExpressionButton.disabled = !this.checked; if(!this.checked) highPriorityTextBox.value='';");
            if (!this.highPrioirtyCheckBox.Checked)
            {
                this.highPriorityExpressionButton.Attributes.Add("disabled", "true");
            }
            else
            {
                this.highPriorityExpressionButton.Attributes.Remove("disabled");
            }
        }

        /// <summary>
        /// Handles the ServerValidate event of the SenderValidator control.
        /// </summary>
        /// <param name="source">The source of the event.</param>
        /// <param name="args">The <see cref="System.Web.UI.WebControls.ServerValidateEventArgs"/> instance containing the event data.</param>
        protected void OnSenderValidate(object source, ServerValidateEventArgs args)
        {
            // The sender must be non-empty and must parse, against this Activity and Workflow, to
            // an expression whose return type can hold a string. For example, an object-typed
            // result passes because object is assignable from string, while an int-typed one
            // fails. A parse exception also makes it invalid.
            bool success = this.FromTextBox.Text != string.Empty;
            if (success)
            {
                try
                {
                    SqExpression expression = SqExpression.Object(this.FromTextBox.Text);
                    var lambda = expression.Parse(this.Activity, this.Workflow);
                    if (!lambda.ReturnType.IsAssignableFrom(typeof(string)))
                    {
                        success = false;
                    }
                }
                catch
                {
                    success = false;
                }
            }
            args.IsValid = success;
        }

        #endregion

        #region Internal Methods
        /// <summary>
        /// Sets the advanced message data.
        /// </summary>
        private void SetAdvancedMessageData()
        {
            if (this.Email != null)
            {
                // A null From or condition becomes an empty expression, so the textbox shows an
                // empty string.
                this.FromTextBox.Text = (this.Email.From ?? (SqExpression)string.Empty).ToString();
                this.highPrioirtyCheckBox.Checked = this.Email.Priority == EmailPriority.High;
                if (this.highPrioirtyCheckBox.Checked && this.Email.PriorityCondition != null)
                {
                    this.highPriorityTextBox.Text = (this.Email.PriorityCondition.HighCondition ?? (SqExpression)string.Empty).ToString();
                }
            }
        }

        /// <summary>
        /// Registers the message wizards.
        /// </summary>
        private void RegisterMessageWizards()
        {
            // Rebuilt on every render so the dialog receives the current HeaderCollection. The
            // callback treats undefined or -1 as cancel and returns false. Otherwise it stores the
            // result in hedaerValueHidden and posts back with "LoadHeaders", which
            // RaisePostBackEvent handles.
            var headerWizardProperties = new ShowModalDialogOptions(this.UpdatePanel)
            {
                CancelPostBack = true,
                Url = string.Format("~/Web/UI/Net/Email/EmailHeadersWizard.aspx?workflowId={0}&activityId={1}", Activity.Workflow.Id, Activity.Id),
                Object = this.HeaderCollection,
                Width = Unit.Pixel(500),
                Height = Unit.Pixel(400),
                ClientCallback = @"function(args) 
                { if (args == undefined ||  args == -1) { return false; } else { hedaerValueHidden.value = args; " + this.Page.ClientScript.GetPostBackEventReference(this, "LoadHeaders") + "; return true;  }}\r\n            "
            };

            this.headerMessageButton.OnClientClick = ScriptManager.GetCurrent(this.Page).GetShowModalDialogReference(headerWizardProperties);

            // The sender wizard writes its expression straight into FromTextBox and expects a
            // string. The priority wizard below writes into highPriorityTextBox and expects a
            // Boolean.
            var senderWizardProperties = new WorkflowExpressionWizardOptions(this, Activity.Workflow, Activity)
            {
                PageTitle = "Email Activity Wizard",
                WizardTitle = "Customize Email Sender",
                ExpressionFormat = SqExpressionFormat.Object,
                ClientValueControl = this.FromTextBox.ClientID,
                ValidateEmptyExpression = false,
                ExpressionType = TypeCode.String,
                DisableTypeConvert = true,
                ValidateOnClose = true
            };
            this.FromButton.OnClientClick = this.Page.ClientScript.GetShowModalDialogReference(senderWizardProperties);

            var priorityWizardProperties = new WorkflowExpressionWizardOptions(this, Activity.Workflow, Activity)
            {
                PageTitle = "Email Activity Wizard",
                WizardTitle = "Customize Email Importance",
                ExpressionFormat = SqExpressionFormat.Object,
                ClientValueControl = this.highPriorityTextBox.ClientID,
                ValidateEmptyExpression = false,
                ExpressionType = TypeCode.Boolean,
                ValidateOnClose = true
            };
            this.highPriorityExpressionButton.OnClientClick = this.Page.ClientScript.GetShowModalDialogReference(priorityWizardProperties);
        }
        #endregion


        private void EnsureHeaders()
        {
            if (ViewState["HeaderCollection"] == null)
            {
                // ToList makes a separate list, so dialog edits reach Email.Headers only through
                // SaveTo.
                var list = Email.Headers.ToList();
                ViewState.Set<List<EmailHeader>>("HeaderCollection", list);
            }
        }
        /// <summary>
        /// Raises the post back event.
        /// </summary>
        /// <param name="eventArgument">The event argument.</param>
        [SuppressMessage("Microsoft.Globalization", "CA1303:DoNotPassLiteralsAsLocalizedParameters")]
        void IPostBackEventHandler.RaisePostBackEvent(string eventArgument)
        {
            // Only the header dialog's postback is handled, and an empty hidden field is ignored.
            if (eventArgument == "LoadHeaders" && this.hedaerValueHidden.Value != string.Empty)
            {
                var binaryList = Convert.FromBase64String(this.hedaerValueHidden.Value);

                var list = DeserializeListObject<EmailHeader>(binaryList);

                // A null result leaves the current headers as they are. Otherwise the list
                // returned by HeaderCollection is refilled in place.
                if (list != null)
                {
                    this.HeaderCollection.Clear();
                    this.HeaderCollection.AddRange(list);
                }
            }
        }

    }
}
