namespace SelleZo.Sequence.Flowtime.Services.Commands
{
    using System.Resources;

    using SelleZo.Sequence.UI.Commands;

    /// <summary>
    /// Implementation of <see cref="T:SelleZo.Sequence.UI.Commands.CommandManagerProvider"/> for the Flowtime.
    /// </summary>
    internal class FlowtimeCommandManagerProvider : CommandManagerProvider
    {
        private ResourceManager resourceManager;

        /// <summary>
        /// Uses a new common services instance, which registers the expression compiler and URL
        /// resolver.
        /// </summary>
        internal FlowtimeCommandManagerProvider(ResourceManager resourceManager)
            : this(new FlowtimeCommandManagerCommonServices(), resourceManager)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FlowtimeCommandManagerProvider"/> class.
        /// </summary>
        /// <param name="commandManagerCommonServices">The command manager common services.</param>
        /// <param name="resourceManager">The resource manager.</param>
        internal FlowtimeCommandManagerProvider(FlowtimeCommandManagerCommonServices commandManagerCommonServices, ResourceManager resourceManager)
            : base(commandManagerCommonServices)
        {
            this.resourceManager = resourceManager;
        }

        internal ResourceManager ResourceManager
        {
            get
            {
                return resourceManager;
            }
        }

        /// <summary>
        /// Creates a Flowtime implementation of <see cref="T:SelleZo.Sequence.UI.Commands.CommandManager"/>.
        /// </summary>
        /// <returns>Flowtime command manager instance.</returns>
        protected override CommandManager CreateCommandManager()
        {
            return new FlowtimeCommandManager(this);
        }
    }
}
