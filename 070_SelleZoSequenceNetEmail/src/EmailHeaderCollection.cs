/*
 * Defines custom header elements for an email definition, and the collection that groups them
 * under an owning message. Each header is a name with a required expression for its value.
 */
using System;
using System.Runtime.Serialization;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Expressions;

namespace SelleZo.Sequence.Net.Email
{
    [Serializable]
    public sealed class EmailHeader : WorkflowElement
    {
        public string Name
        {
            get { return Get<string>("Name"); }
            set { Set("Name", value); }
        }

        /// <summary>
        /// Validation requires this expression, and it is evaluated to a string in immediate mode
        /// each time a message is built.
        /// </summary>
        [ExpressionValidation(IsRequired = true)]
        public SqExpression Value
        {
            get { return Get<SqExpression>("Value"); }
            set { Set("Value", value); }
        }
    }

    [Serializable]
    public sealed class EmailHeaderCollection : WorkflowElementCollection<EmailHeader>
    {
        public EmailHeaderCollection(string qualifiedName, EmailMessage owner)
            : base(qualifiedName, owner)
        {
        }

        private EmailHeaderCollection(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
