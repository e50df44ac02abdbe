using System;

using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence.DataStreams.Runtime
{
    /// <summary>
    /// Every constructor passes its arguments unchanged to the matching WorkflowContext
    /// constructor, so all behaviour comes from the base class. The constructors are internal, so
    /// code outside this assembly cannot create one unless granted internal access. No constructor
    /// accepts both an element key selector and an extension manager.
    /// </summary>
    public class DataStreamDefinitionContext : WorkflowContext
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DataStreamDefinitionContext"/> class.
        /// </summary>
        /// <param name="provider">The provider.</param>
        /// <param name="systemDataManager">The system data manager.</param>
        internal DataStreamDefinitionContext( IServiceProviderEx provider, SystemDataManager systemDataManager )
            : base( provider, systemDataManager ) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="DataStreamDefinitionContext"/> class.
        /// </summary>
        /// <param name="provider">The provider.</param>
        /// <param name="systemDataManager">The system data manager.</param>
        /// <param name="key">The key.</param>
        internal DataStreamDefinitionContext( IServiceProviderEx provider, SystemDataManager systemDataManager, Func<WorkflowElement, object> key )
            : base( provider, systemDataManager, key ) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="DataStreamDefinitionContext"/> class.
        /// </summary>
        /// <param name="provider">The provider.</param>
        /// <param name="systemDataManager">The system data manager.</param>
        /// <param name="extensionManager">The extension manager.</param>
        internal DataStreamDefinitionContext( IServiceProviderEx provider, SystemDataManager systemDataManager, WorkflowExtensionManager extensionManager )
            : base( provider, systemDataManager, extensionManager ) { }

    }
}
