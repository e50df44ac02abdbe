/*
 * Builds toolbars and context menus on demand from the object builders that the command table
 * registers. Each added builder is sorted by its object type into one of two lists. A lookup then
 * builds the objects in that list in registration order, each with a FlowtimeCommandContextState,
 * and returns the first one whose Id matches. The state carries the resource manager and, for
 * context menus, the data item that command expressions read.
 */
namespace SelleZo.Sequence.Flowtime.Services.Commands
{
    using System.Collections.Generic;
    using System.Resources;

    using SelleZo.Sequence.Flowtime.Services.Commands.Expressions;
    using SelleZo.Sequence.Flowtime.Services.Views;
    using SelleZo.Sequence.UI.Commands;

    /// <summary>
    /// Per-build state passed to BuildObject and read back by FlowtimeCompiledExpression through
    /// CommandContext.State.
    /// </summary>
    internal class FlowtimeCommandContextState
    {
        private ResourceManager resourceManager;
        private ViewDataItem item;
        private DataItemView itemView;

        public FlowtimeCommandContextState(ResourceManager resourceManager)
        {
            this.resourceManager = resourceManager;
        }

        public FlowtimeCommandContextState(ViewDataItem item, ResourceManager resourceManager)
        {
            this.item = item;
            this.resourceManager = resourceManager;
        }

        internal ResourceManager ResourceManager
        {
            get { return resourceManager; }
        }

        internal ViewDataItem Item
        {
            get { return item; }
        }

        /// <summary>
        /// Created on the first read and reused after that for this state; when the state was built
        /// without an item, the view returns null for every field.
        /// </summary>
        internal DataItemView ItemView
        {
            get
            {
                if (this.itemView == null)
                {
                    this.itemView = new DataItemView(this.Item);
                }
                
                return itemView;
            }
        }
    }

    /// <summary>
    /// Flowtime implementation of a <see cref="SelleZo.Sequence.UI.Commands.CommandManager"/>.
    /// </summary>
    /// <remarks>
    /// For now, Flowtime only supports loading tool bar and context menu instances through the command manager.
    /// </remarks>
    public class FlowtimeCommandManager : CommandManager
    {
        private List<ObjectBuilder> toolbarBuilders = new List<ObjectBuilder>();

        private List<ObjectBuilder> contextMenuesBuilders = new List<ObjectBuilder>();

        /// <summary>
        /// Initializes a new instance of the <see cref="FlowtimeCommandManager"/> class.
        /// </summary>
        /// <param name="commandManagerProvider">The command manager provider.</param>
        internal FlowtimeCommandManager(FlowtimeCommandManagerProvider commandManagerProvider)
            : base(commandManagerProvider)
        {
            this.ControlTable.Added += this.OnControlBuilderAdded;
        }

        /// <summary>
        /// The type is compared exactly, so builders for subclasses of ToolBar or ContextMenu, and
        /// builders of any other type, go into neither list.
        /// </summary>
        private void OnControlBuilderAdded(object sender, ObjectBuilderTableChangedEventArgs e)
        {
            if (e.Item.ObjectType == typeof(ToolBar))
            {
                this.toolbarBuilders.Add(e.Item);
            }
            else if (e.Item.ObjectType == typeof(ContextMenu))
            {
                this.contextMenuesBuilders.Add(e.Item);
            }
        }

        internal ToolBar GetToolBar(string id)
        {
            foreach (var builder in this.toolbarBuilders)
            {
                // Each builder gets a fresh state with no item, so a lazily built item view is not
                // shared between toolbars.
                FlowtimeCommandContextState state = new FlowtimeCommandContextState(((FlowtimeCommandManagerProvider)this.CommandManagerProvider).ResourceManager);
                ToolBar toolbar = (ToolBar)this.BuildObject(builder, state);
                if (toolbar != null && toolbar.Id == id)
                {
                    return toolbar;
                }
            }

            return null;
        }

        /// <summary>
        /// Unlike GetToolBar, every builder sees the caller's single state, so its item and cached
        /// item view are shared across all builds in this call.
        /// </summary>
        internal ContextMenu GetContextMenu(string id, FlowtimeCommandContextState state)
        {
            foreach (var builder in this.contextMenuesBuilders)
            {
                ContextMenu contentMenu = (ContextMenu)this.BuildObject(builder, state);
                if (contentMenu != null && contentMenu.Id == id)
                {
                    return contentMenu;
                }
            }

            return null;
        }
    }
}
