/*
 * Defines the address element of an email definition and the collection that holds those elements
 * under their owning message. An address element is an optional display name plus a required
 * expression that yields the address. Both values live in the element's keyed store and are
 * reached through Get and Set.
 */
using System;
using System.Runtime.Serialization;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Expressions;

namespace SelleZo.Sequence.Net.Email
{
    [Serializable]
    public sealed class EmailAddress : WorkflowElement
    {
        public string Alias
        {
            get { return Get<string>("Alias"); }
            set { Set("Alias", value); }
        }

        [ExpressionValidation(IsRequired = true)]
        public SqExpression Email
        {
            get { return Get<SqExpression>("Email"); }
            set { Set("Email", value); }
        }
    }

    [Serializable]
    public sealed class EmailAddressCollection : WorkflowElementCollection<EmailAddress>
    {
        public EmailAddressCollection(string qualifiedName, EmailMessage owner)
            : base(qualifiedName, owner)
        {
        }

        private EmailAddressCollection(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
