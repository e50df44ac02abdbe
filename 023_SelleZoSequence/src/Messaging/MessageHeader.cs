using System;
using SelleZo.Sequence.Expressions;

namespace SelleZo.Sequence.Messaging
{
    /// <summary>
    /// A header added to the messages sent, its value worked out at run time.
    /// </summary>
    [Serializable]
    public sealed class MessageHeader : WorkflowElement
    {
        public string Name
        {
            get { return Get<string>("Name"); }
            set { Set("Name", value); }
        }

        public SqExpression Value
        {
            get { return Get<SqExpression>("Value"); }
            set { Set("Value", value); }
        }
    }
}
