using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace SelleZo.Sequence.Client.Models
{
	/// <summary>
	/// A node of the explorer's tree: title, value, icons, the command its click runs and its
	/// child nodes (a node added to Nodes gets this node as its Parent); the names of the context
	/// menu commands it offers; PopulateOnDemand leaves its children to be loaded when expanded.
	/// </summary>
	public class HierarchyItem
	{
		private readonly NodeCollection nodes;
		private readonly List<string> commands = new List<string>();

		public HierarchyItem()
		{
			nodes = new NodeCollection(this);
		}

		public HierarchyItem Parent { get; private set; }

		public string ToolTip { get; set; }

		public bool PopulateOnDemand { get; set; }

		public IList<string> Commands
		{
			get { return commands; }
		}

		public string Title { get; set; }

		public string Value { get; set; }

		public string IconId { get; set; }

		public string RtlIconId { get; set; }

		public object Tag { get; set; }

		public IDelegateCommand<bool> DefaultCommand { get; set; }

		public IList<HierarchyItem> Nodes
		{
			get { return nodes; }
		}

		/// <summary>
		/// Fills the node's children, then theirs; a node whose children come from elsewhere
		/// overrides it.
		/// </summary>
		public virtual void Populate()
		{
			foreach (HierarchyItem node in nodes)
			{
				node.Populate();
			}
		}

		private sealed class NodeCollection : Collection<HierarchyItem>
		{
			private readonly HierarchyItem owner;

			internal NodeCollection(HierarchyItem owner)
			{
				this.owner = owner;
			}

			protected override void InsertItem(int index, HierarchyItem item)
			{
				item.Parent = owner;
				base.InsertItem(index, item);
			}

			protected override void SetItem(int index, HierarchyItem item)
			{
				item.Parent = owner;
				base.SetItem(index, item);
			}
		}
	}
}
