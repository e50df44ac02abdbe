namespace SelleZo.Sequence.Flowtime.Services.Commands.Expressions
{
    using System.Linq.Expressions;
    using System.Reflection;
    using SelleZo.Sequence.Expressions;
    using SelleZo.Sequence.Expressions.Compilation;
    using SelleZo.Sequence.Flowtime.Services.Views;

    /// <summary>
    /// Represent the data item view.
    /// </summary>
    [DataItemViewCustomMemberProvider]
    public sealed class DataItemView
    {
        private ViewDataItem item;

        /// <summary>
        /// Initializes a new instance of the <see cref="DataItemView"/> class.
        /// </summary>
        public DataItemView()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DataItemView"/> class.
        /// </summary>
        /// <param name="item">View data item.</param>
        public DataItemView(ViewDataItem item)
        {
            this.item = item;
        }

        /// <summary>
        /// Gets the value.
        /// </summary>
        /// <param name="fieldName">Name of the field.</param>
        /// <returns>The value of the field</returns>
        public object this[string fieldName]
        {
            get { return this.GetValue(fieldName); }
        }

        /// <summary>
        /// Members named in expressions are routed here by
        /// DataItemViewCustomMemberProviderAttribute, so item.X reads field "X"; with no item it
        /// returns null.
        /// </summary>
        internal object GetValue(string fieldName)
        {
            if (this.item != null)
            {
                return this.item[fieldName];
            }

            return null;
        }
    }

    /// <summary>
    /// Represent the custom data item view.
    /// </summary>
    public sealed class DataItemViewCustomMemberProviderAttribute : CustomMemberProviderAttribute
    {
        /// <summary>
        /// Bound by name to the internal GetValue method, so renaming that method breaks expression
        /// compilation.
        /// </summary>
        private static MethodInfo getCommandMethodInfo = typeof(DataItemView).GetMethod("GetValue", BindingFlags.NonPublic | BindingFlags.Instance);

        /// <summary>
        /// Gets custom member of data item view.
        /// </summary>
        /// <param name="memberName">Name of the member.</param>
        /// <param name="instance">Instance of <see cref="DataItemView"/>.</param>
        /// <param name="context">The parse context.</param>
        /// <returns>Expression that try to get custom member of data item view</returns>
        public override Expression GetMember(string memberName, Expression instance, ExpressionParseContext context)
        {
            // Any member name becomes a GetValue call with that name as a constant string.
            return Expression.Call(instance, getCommandMethodInfo, Expression.Constant(memberName));
        }
    }
}
