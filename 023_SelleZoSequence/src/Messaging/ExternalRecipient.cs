/*
 * Turns the value of an e-mail expression into recipient results that carry only an address, with
 * zero or empty values in the other fields. The value may be a single string, a sequence of
 * values, or strings holding several ';'-separated addresses. Each trimmed, non-empty address
 * becomes one result.
 */
namespace SelleZo.Sequence.Messaging
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using SelleZo.Sequence.Expressions;
    using SelleZo.Sequence.Obs;
    using SelleZo.Sequence.Runtime;

    /// <summary>
    /// A recipient outside the organization: the e-mail address(es) an expression gives.
    /// </summary>
    [Serializable]
    [RecipientEditor("SelleZo.Sequence.Design.Web.UI.Messaging.Editors.Generators.ExternalRecipientEditorFactory, SelleZo.Sequence.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1")]
    public class ExternalRecipient : Recipient
    {
        public SqExpression ExternalEmail
        {
            get { return Get<SqExpression>("ExternalEmail"); }
            set { Set<SqExpression>("ExternalEmail", value); }
        }

        public override string RecipientTypeDisplayName
        {
            get { return "External User"; }
        }

        public override IEnumerable<RecipientCreationResult> CreateRecipients(WorkflowInstance workflowInstance, ActivityInstance activityInstance, IWorkflowEngine engine)
        {
            var results = new List<RecipientCreationResult>();
            // An unset expression yields no recipients.
            if (ExternalEmail == null)
            {
                return results;
            }

            var value = ExternalEmail.Invoke<object>(workflowInstance, activityInstance);
            // A string counts as one value, not a sequence of characters, and any other
            // non-enumerable value is wrapped as well.
            foreach (var item in value is string || !(value is IEnumerable) ? new[] { value } : (IEnumerable)value)
            {
                if (item == null || DBNull.Value.Equals(item))
                {
                    continue;
                }

                // Addresses may come as one ';'-separated string.
                foreach (var email in item.ToString().Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    // Example: "a; ;b" splits into "a", " " and "b". The blank part is dropped
                    // after trimming, and "a" and "b" are added trimmed.
                    if (email.Trim().Length > 0)
                    {
                        // There is no de-duplication, so an address listed twice gives two
                        // results.
                        results.Add(new RecipientCreationResult(0, email.Trim(), Guid.Empty, 0, EscalationLevel.NotSet, 0, Guid.Empty));
                    }
                }
            }

            return results;
        }

        public override bool Equals(Recipient other)
        {
            ExternalRecipient recipient = other as ExternalRecipient;
            // The addresses are compared by their expressions' text (two expressions are two objects).
            return base.Equals(recipient) && Convert.ToString(ExternalEmail) == Convert.ToString(recipient.ExternalEmail);
        }
    }
}
