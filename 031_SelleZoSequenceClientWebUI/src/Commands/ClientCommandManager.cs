/*
 * Supplies the explorer's command managers. The provider wraps the explorer in ASP-specific common
 * services, registers the command XML embedded in this assembly, and creates ClientCommandManager
 * instances. ClientCommandManager.GetToolBar then builds a tool bar control for a given command
 * context state.
 */
namespace SelleZo.Sequence.Client.Web.UI.Commands
{
    using System;
    using System.Xml.Linq;
    using SelleZo.Sequence.Client.UI.Commands;
    using SelleZo.Sequence.UI.Commands;

    /// <summary>
    /// The explorer's command set ("sq.ui.commands.we"): the command document embedded beside this
    /// class, read with the explorer's command services.
    /// </summary>
    internal sealed class ClientCommandManagerProvider : CommandManagerProvider
    {
        internal const string CommandSetName = "sq.ui.commands.we";

        internal ClientCommandManagerProvider(IServiceProvider explorer)
            : base(new AspClientCommandManagerCommonServices(explorer))
        {
            // The name is the namespace-qualified manifest resource name and must match exactly; a
            // missing resource makes GetManifestResourceStream return null, and XDocument.Load
            // then throws.
            RegisterCommandDocument(new EmbeddedCommandDocument("SelleZo.Sequence.Client.Web.UI.Commands.WorkflowExplorerCommands.xml"));
        }

        internal ClientCommandManager DefaultCommandManager
        {
            // The cast relies on CreateCommandManager below returning a ClientCommandManager.
            get { return (ClientCommandManager)GetCommandManager(CommandSetName); }
        }

        protected override CommandManager CreateCommandManager()
        {
            return new ClientCommandManager(this);
        }

        private sealed class EmbeddedCommandDocument : CommandDocument
        {
            private readonly string resourceName;

            internal EmbeddedCommandDocument(string resourceName)
            {
                this.resourceName = resourceName;
            }

            public override XDocument Load()
            {
                // The stream is disposed once XDocument.Load has read the whole document, so each
                // Load call opens a fresh stream.
                using (var stream = typeof(EmbeddedCommandDocument).Assembly.GetManifestResourceStream(resourceName))
                {
                    return XDocument.Load(stream);
                }
            }
        }
    }

    /// <summary>
    /// Builds the explorer's tool bars in the state of the explorer that asks.
    /// </summary>
    internal sealed class ClientCommandManager : CommandManager
    {
        internal ClientCommandManager(ClientCommandManagerProvider provider)
            : base(provider)
        {
        }

        internal ToolBar GetToolBar(string id, ClientCommandContextState state)
        {
            // The id must name a control that is a ToolBar; any other control type makes the cast
            // throw.
            return (ToolBar)GetControl(id, state);
        }
    }
}
