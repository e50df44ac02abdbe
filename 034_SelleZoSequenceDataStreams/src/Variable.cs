using System;
using SelleZo.Sequence.Expressions;

namespace SelleZo.Sequence.DataStreams
{
    /// <summary>
    /// A named stream variable whose value is an expression rather than a literal, held through Get
    /// and Set.
    /// </summary>
    [Serializable]
    public sealed class Variable : DataStreamElement
    {
        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        public string Name
        {
            get { return Get<string>("Name"); }
            set { Set("Name", value); }
        }


        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        public SqExpression Value
        {
            get { return Get<SqExpression>("Value"); }
            set { Set("Value", value); }
        }
    }
}
