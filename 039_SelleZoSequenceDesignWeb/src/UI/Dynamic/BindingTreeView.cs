/*
 * TreeView whose nodes mirror a graph of Binding objects. The root binding is set directly or
 * supplied lazily by a RetrieveRootBinding handler, and CreateNodeFromBinding maps each binding
 * type to a matching node class. The selected node's ValuePath is kept in view state, and the
 * selected binding is found again by building BindingTreeNodes from the root and following that
 * path segment by segment. When the selection changes, the node left behind is refreshed from its
 * binding, and RefreshSelectedNode rebuilds the current node's text and children from its binding.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Dynamic;

namespace SelleZo.Sequence.Design.Web.UI.Dynamic
{
    public class BindingTreeView : TreeView
    {
        public Binding RootBinding
        {
	        // Raises RetrieveRootBinding only while no binding is set; the handler is expected to
	        // assign RootBinding, otherwise null is returned.
	        get
	        { 
                EnsureRootBinding();
                return rootBinding;
            }
	        set { rootBinding = value; }
        }

        private Binding rootBinding;

        /// <summary>
        /// Kept in view state so the selection survives postbacks; selectedBinding, by contrast, is
        /// only a per-request cache.
        /// </summary>
        private string LastSelectedNodeValuePath
        {
            get { return ViewState.Get<string>("LastSelectedNodeValuePath"); }
            set { ViewState.Set("LastSelectedNodeValuePath", value); }
        }

        public event EventHandler RetrieveRootBinding;

        public Binding SelectedBinding
        {
            get
            {
                EnsureSelectedBinding();
                return selectedBinding;
            }
        }

        private Binding selectedBinding;
        
        public event EventHandler<BindingTreeNodeFilterEventArgs> FilterNodes;

        /// <summary>
        /// Before the selection moves, the previously selected node gets its text, value and select
        /// action re-derived from its binding without touching its children; then the cache is
        /// cleared and the new node's path stored. SelectedNode must be set when this runs.
        /// </summary>
        protected override void OnSelectedNodeChanged(EventArgs e)
        {
            if (!string.IsNullOrEmpty(LastSelectedNodeValuePath))
            {
                TreeNode lastSelectedNode = FindNode(LastSelectedNodeValuePath);
                if (lastSelectedNode != null)
                {
                    Binding binding = GetBindingFromNode(lastSelectedNode);
                    if (binding != null)
                    {
                        RefreshNode(lastSelectedNode, binding, false);
                    }
                }
            }
            selectedBinding = null;
            LastSelectedNodeValuePath = SelectedNode.ValuePath;
            base.OnSelectedNodeChanged(e);
        }

        /// <summary>
        /// Rebuilds the tree from scratch with only the root node, populated, expanded and
        /// selected; a null RootBinding leaves the tree empty.
        /// </summary>
        public void PopulateRootNode()
        {
            Nodes.Clear();

            Binding binding = RootBinding;

            if (binding == null) return;

            BindingTreeNode node = CreateNodeFromBinding(binding);
            Nodes.Add(node);
            node.Populate();
            node.Expand();
            node.Select();

            // Called explicitly because Select() on a node does not raise SelectedNodeChanged;
            // this stores the root's path as the last selection.
            OnSelectedNodeChanged(EventArgs.Empty);
        }


        /// <summary>
        /// The first matching type test wins, so the order of the checks decides the node class for
        /// a binding that passes several tests; a binding that passes none yields null.
        /// </summary>
        protected internal virtual BindingTreeNode CreateNodeFromBinding(Binding binding)
        {
            if (binding is WebMethodBinding) return new WebMethodBindingTreeNode(this, (WebMethodBinding)binding);
            else if (binding is MethodBinding) return new MethodBindingTreeNode(this, (MethodBinding)binding);
            else if (binding is MemberBinding) return new MemberBindingTreeNode(this, (MemberBinding)binding);
            else if (binding is ParameterBinding) return new ParameterBindingTreeNode(this, (ParameterBinding)binding);
            else if (binding is TypeTypeBinding) return new TypeTypeBindingTreeNode(this, (TypeTypeBinding)binding);
            else if (binding is ListTypeBinding) return new ListTypeBindingTreeNode(this, (ListTypeBinding)binding);
            else if (binding is ListItemBinding) return new ListItemBindingTreeNode(this, (ListItemBinding)binding);


            return null;
        }

        /// <summary>
        /// Lets subscribers to FilterNodes inspect the event args; with no subscribers it does
        /// nothing.
        /// </summary>
        internal void OnFilterNodes(BindingTreeNodeFilterEventArgs e)
        {
            if (FilterNodes != null)
            {
                FilterNodes(this, e);
            }
        }

        /// <summary>
        /// With no resolvable selected binding, the whole tree is rebuilt and fully expanded;
        /// otherwise only the selected node is refreshed and its children recreated.
        /// </summary>
        internal void RefreshSelectedNode()
        {
            EnsureSelectedBinding();
            if (SelectedBinding == null)
            {
                PopulateRootNode();
                ExpandAll();
                return;
            }

            TreeNode node = GetSelectedNode();
            RefreshNode(node, SelectedBinding, true);
        }

        /// <summary>
        /// Builds a temporary node from the binding only to copy its Text, Value and SelectAction
        /// onto the existing node, which keeps that node's place in the tree; when populate is true
        /// its children are replaced by new ones from the binding.
        /// </summary>
        private void RefreshNode(TreeNode node, Binding binding, bool populate)
        {
            BindingTreeNode bindingNode = CreateNodeFromBinding(binding);
            node.Text = bindingNode.Text;
            node.Value = bindingNode.Value;
            node.SelectAction = bindingNode.SelectAction;
            if (populate)
            {
                node.ChildNodes.Clear();
                bindingNode.PopulateTo(node.ChildNodes);
            }

        }

        private void EnsureRootBinding()
        {
            if (rootBinding == null && RetrieveRootBinding != null)
            {
                RetrieveRootBinding(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Resolves the selection from the stored value path, not from SelectedNode; nothing is
        /// resolved while there is no root binding.
        /// </summary>
        private void EnsureSelectedBinding()
        {
            if (selectedBinding == null)
            {
                if (RootBinding == null) return;

                TreeNode selectedNode = GetSelectedNode();
                if (selectedNode != null)
                {
                    selectedBinding = GetBindingFromNode(selectedNode);
                }
            }
        }

        /// <summary>
        /// Segment 0 of the value path belongs to the root, so the walk starts at 1. For
        /// "Root/Orders/Customer" it asks the root's node for the child matching "Orders", then
        /// that node for "Customer"; if any segment has no match the result is null.
        /// </summary>
        private Binding GetBindingFromNode(TreeNode node)
        {
            string[] nodeNames = node.ValuePath.Split(PathSeparator);
            BindingTreeNode bindingNode = CreateNodeFromBinding(RootBinding);
            for (int i=1; i < nodeNames.Length; i++)
            {
                BindingTreeNode childNode = bindingNode.FindNode(nodeNames, i);
                if (childNode == null) return null;
                bindingNode = childNode;
            }
            return bindingNode.Binding;
        }


        private TreeNode GetSelectedNode()
        {
            return FindNode(LastSelectedNodeValuePath);
        }

        /// <summary>
        /// Depth-first search that returns the first node marked Selected, checking each node
        /// before its children, or null when none is.
        /// </summary>
        private TreeNode FindSelectedNode(TreeNodeCollection nodes)
        {
            if (nodes != null)
            {
                foreach (TreeNode node in nodes)
                {
                    if (node.Selected) return node;
                    TreeNode selectedNode = FindSelectedNode(node.ChildNodes);
                    if (selectedNode != null) return selectedNode;
                }
            }
            return null;
        }
    }

    public class MethodBindingTreeNode : BindingTreeNode
    {
        /// <summary>
        /// The path segment comes from the method's signature while the text shows only its name,
        /// and clicking both selects and expands the node.
        /// </summary>
        public MethodBindingTreeNode(BindingTreeView owner, MethodBinding binding)
            : base(owner, binding)
        {
            Value = binding.Signature;
            SelectAction = TreeNodeSelectAction.SelectExpand;
        }

        protected override string GetText()
        {
            return ((MethodBinding)Binding).Name;
        }

        /// <summary>
        /// One child per parameter, each populated as soon as it is added.
        /// </summary>
        protected override void PopulateChildNodes(TreeNodeCollection coll)
        {
            foreach (ParameterBinding childBinding in ((MethodBinding)Binding).Parameters)
            {
                BindingTreeNode node = Owner.CreateNodeFromBinding(childBinding);
                coll.Add(node);
                node.Populate();
            }
        }

    }

    public abstract class NamedTypeBindingTreeNode : BindingTreeNode
    {
        public NamedTypeBindingTreeNode(BindingTreeView owner, NamedTypeBinding binding)
            : base(owner, binding)
        {
            Value = binding.Name;
        }

        /// <summary>
        /// Text is "type name", plus " = value" when a value text exists; with type text "Int32",
        /// name "count" and value "5" it reads "Int32 count = 5".
        /// </summary>
        protected override string GetText()
        {
            NamedTypeBinding binding = (NamedTypeBinding)Binding;

            string text = GetTypeNameText(binding.TypeBinding) + " " + GetName(binding);
            string value = GetTypeValueText(binding.TypeBinding);
            if (!string.IsNullOrEmpty(value)) text += " = " + value;

            return text;
        }

        /// <summary>
        /// Overridable hook for the name part of the text; the node's Value always stays
        /// binding.Name.
        /// </summary>
        protected virtual string GetName(NamedTypeBinding binding)
        {
            return binding.Name;
        }
    }

    public abstract class TypeBindingTreeNode : BindingTreeNode
    {
        public TypeBindingTreeNode(BindingTreeView owner, TypeBinding binding)
            : base(owner, binding)
        {
            // The path segment is the type name as given by the binding's reflector.
            Value = binding.Reflector.GetTypeName(binding.Type);
        }

        /// <summary>
        /// Same format as named bindings without the name: the type text, plus " = value" when a
        /// value text exists.
        /// </summary>
        protected override string GetText()
        {
            TypeBinding binding = (TypeBinding)Binding;

            string text = GetTypeNameText(binding);
            string value = GetTypeValueText(binding);
            if (!string.IsNullOrEmpty(value)) text += " = " + value;

            return text;
        }
    }

}
