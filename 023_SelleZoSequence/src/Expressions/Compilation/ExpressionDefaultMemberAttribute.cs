using System;
using System.Linq.Expressions;

namespace SelleZo.Sequence.Expressions.Compilation
{
    /// <summary>
    /// ExpressionDefaultMemberAttribute.
    /// </summary>
    [Serializable]
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Interface)]
    public sealed class ExpressionDefaultMemberAttribute : Attribute
    {
        // Fields
        private string memberName;

        // Methods

        /// <summary>
        /// Initializes a new instance of the <see cref="ExpressionDefaultMemberAttribute"/> class.
        /// </summary>
        /// <param name="memberName">Name of the member.</param>
        public ExpressionDefaultMemberAttribute(string memberName)
        {
            // The name is stored as given; null or unknown names are not checked here.
            this.memberName = memberName;
        }

        // Properties

        /// <summary>
        /// Gets the member name.
        /// </summary>
        /// <value>The name of the member.</value>
        public string MemberName
        {
            get { return this.memberName; }
        }
    }

}
