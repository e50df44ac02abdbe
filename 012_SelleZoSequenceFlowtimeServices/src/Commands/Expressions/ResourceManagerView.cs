namespace SelleZo.Sequence.Flowtime.Services.Commands.Expressions
{
    using System.Linq.Expressions;
    using System.Reflection;
    using System.Resources;
    using SelleZo.Sequence.Expressions;
    using SelleZo.Sequence.Expressions.Compilation;

    /// <summary>
    /// Represent the resource manager View.
    /// </summary>
    [ResourceManagerViewCustomMemberProvider]
    public sealed class ResourceManagerView
    {
        private ResourceManager resourceProvider;

        /// <summary>
        /// Initializes a new instance of the <see cref="ResourceManagerView"/> class.
        /// </summary>
        public ResourceManagerView()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ResourceManagerView"/> class.
        /// </summary>
        /// <param name="resourceProvider">The resource provider.</param>
        public ResourceManagerView(ResourceManager resourceProvider)
        {
            this.resourceProvider = resourceProvider;
        }

        /// <summary>
        /// Gets the string.
        /// </summary>
        /// <param name="name">Name of the string.</param>
        /// <returns>The string</returns>
        public string this[string name]
        {
            get { return this.GetString(name); }
        }

        internal string GetString(string name)
        {
            if (this.resourceProvider != null)
            {
                return this.resourceProvider.GetString(name);
            }

            // Without a resource manager the key itself is returned, so expressions still yield
            // readable text.
            return name;
        }
    }

    internal sealed class ResourceManagerViewCustomMemberProviderAttribute : CustomMemberProviderAttribute
    {
        /// <summary>
        /// Bound by name to the internal GetString method, so renaming it breaks resource
        /// expressions.
        /// </summary>
        private static MethodInfo getCommandMethodInfo = typeof(ResourceManagerView).GetMethod("GetString", BindingFlags.NonPublic | BindingFlags.Instance);

        public override Expression GetMember(string memberName, Expression instance, ExpressionParseContext context)
        {
            // resources.X becomes GetString("X").
            return Expression.Call(instance, getCommandMethodInfo, Expression.Constant(memberName));
        }
    }
}
