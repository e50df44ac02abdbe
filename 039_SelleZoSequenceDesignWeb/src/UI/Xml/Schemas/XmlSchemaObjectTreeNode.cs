/*
 * Base for tree nodes that each wrap one XML schema object of type T and take their read-only
 * rules, child list and edit state from the owning XmlSchemaTreeView. Children are built lazily:
 * the first TryGetByValue or Populate call runs the subclass's PopulateTo once. Read-only state
 * combines the node's own flags, the owner's overrides keyed by qualified name and, for the
 * recursive flag, any ancestor's recursive flag. GetSupportedActions asks the subclass which
 * actions it allows and then trims them by those flags.
 */
namespace SelleZo.Sequence.Design.Web.UI.Xml.Schemas
{
    using System;
    using System.ComponentModel;
    using System.Linq;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using System.Xml;
    using System.Xml.Schema;

    /// <summary>
    /// TypeDescriptor lookups on these nodes go through this provider; the tree view's
    /// UpdateSelectedNode finds the Name and Type properties it writes through it.
    /// </summary>
    [TypeDescriptionProvider(typeof(XmlSchemaObjectTypeDescriptionProvider))]
    public abstract class XmlSchemaObjectTreeNode<T> : TreeNode, IXmlSchemaObjectTreeNode where T : XmlSchemaObject
    {
        /// <summary>
        /// Becomes true once PopulateTo has filled ChildNodes, so children are added only once per
        /// node instance.
        /// </summary>
        private bool populated;

        private XmlSchemaTreeView owner;

        private T schemaObject;

        /// <summary>
        /// When true, RenderPostText asks the owner to write the edit controls right after this
        /// node's text.
        /// </summary>
        private bool edit;

        /// <summary>
        /// Local flag only; the getter also consults the owner's overrides and IsReadOnlyRecursive.
        /// </summary>
        private bool isReadOnly;

        /// <summary>
        /// Local flag only; the getter also consults overrides and the parent chain.
        /// </summary>
        private bool isReadOnlyRecursive;

        public XmlSchemaObjectTreeNode(XmlSchemaTreeView owner, T schemaObject)
            : this(owner, schemaObject, false)
        {
        }

        /// <summary>
        /// isRoot is passed on to the TreeNode(TreeView, bool) base constructor.
        /// </summary>
        public XmlSchemaObjectTreeNode(XmlSchemaTreeView owner, T schemaObject, bool isRoot)
            : base(owner, isRoot)
        {
            this.owner = owner;
            this.schemaObject = schemaObject;

            // Init is virtual and runs here, before any derived constructor body, so an override
            // sees only what this constructor has set. A derived constructor that assigns Text
            // afterwards replaces whatever Init wrote.
            this.Init();
        }

        protected XmlSchemaTreeView Owner
        {
            get { return owner; }
        }

        protected T SchemaObject
        {
            get { return schemaObject; }
        }

        public virtual bool Edit
        {
            get { return edit; }
            set { edit = value; }
        }

        /// <summary>
        /// True if the local flag is set, if the overrides mark this object's qualified name
        /// read-only, or if the node is recursively read-only. Objects with no qualified name skip
        /// the override check, and so do trees whose owner has no overrides.
        /// </summary>
        public bool IsReadOnly
        {
            get
            {
                if (isReadOnly)
                {
                    return true;
                }

                var overrides = Owner.Overrides;
                if (overrides != null)
                {
                    var qualifiedName = XsdUtil.GetXmlSchemaObjectQualifiedName(schemaObject);
                    
                    if (qualifiedName != null && overrides.IsReadOnly(qualifiedName))
                    {
                        return true;
                    }
                }

                return IsReadOnlyRecursive;
            }

            set { isReadOnly = value; }
        }

        /// <summary>
        /// Checks the local flag, then the recursive overrides, then walks up. Any ancestor that is
        /// recursively read-only makes this node true, so one flag on the root locks the whole
        /// subtree. The walk stops at a parent that is not an IXmlSchemaObjectTreeNode.
        /// </summary>
        public bool IsReadOnlyRecursive
        {
            get
            {
                if (isReadOnlyRecursive)
                {
                    return true;
                }

                var overrides = Owner.Overrides;
                if (overrides != null)
                {
                    var qualifiedName = XsdUtil.GetXmlSchemaObjectQualifiedName(schemaObject);
                    
                    if (qualifiedName != null && overrides.IsReadOnlyRecursive(qualifiedName))
                    {
                        return true;
                    }
                }

                var xmlSchemaObjectTreeNode = Parent as IXmlSchemaObjectTreeNode;
                return (xmlSchemaObjectTreeNode != null) && xmlSchemaObjectTreeNode.IsReadOnlyRecursive;
            }

            set { isReadOnlyRecursive = value; }
        }

        /// <summary>
        /// The owner uses this value to choose which edit template to build for a newly added node.
        /// None means no template; subclasses return Name or NameAndType.
        /// </summary>
        public virtual XmlSchemaObjectTreeNodeEditMode EditMode
        {
            get { return XmlSchemaObjectTreeNodeEditMode.None; }
        }

        XmlSchemaObject IXmlSchemaObjectTreeNode.SchemaObject
        {
            get { return schemaObject; }
        }

        IXmlSchemaObjectTreeNode IXmlSchemaObjectTreeNode.Parent
        {
            get { return Parent as IXmlSchemaObjectTreeNode; }
        }

        IXmlSchemaTreeView IXmlSchemaObjectTreeNode.Owner
        {
            get { return Owner; }
        }

        /// <summary>
        /// Null or empty means no icon; Init sets ImageUrl only for a non-empty name.
        /// </summary>
        protected virtual string ImageName
        {
            get { return null; }
        }

        /// <summary>
        /// Fills children on first use, then returns the first child whose Value equals the
        /// argument. The tree view resolves ValuePath segments through this, so sibling Values
        /// should be distinct. The cast requires every child to implement IXmlSchemaObjectTreeNode.
        /// </summary>
        public bool TryGetByValue(string value, out IXmlSchemaObjectTreeNode node)
        {
            EnsureChildNodes();

            node = ChildNodes.Cast<IXmlSchemaObjectTreeNode>().FirstOrDefault(n => n.Value == value);

            return node != null;
        }

        /// <summary>
        /// Reruns Init, which recomputes Value, the icon and, in subclasses, Text. Children that
        /// were already populated are not rebuilt.
        /// </summary>
        public virtual void Refresh()
        {
            Init();
        }

        public void Populate()
        {
            EnsureChildNodes();
        }

        /// <summary>
        /// Subclasses add child nodes to coll. EnsureChildNodes fills this node's own ChildNodes
        /// this way, and the tree view also calls it to fill a different rendered TreeNode when the
        /// client asks for children on demand.
        /// </summary>
        public virtual void PopulateTo(TreeNodeCollection coll)
        {
        }

        /// <summary>
        /// Example: a simple-type node sets Delete, and it comes back as None if IsReadOnly is
        /// true. If the node is recursively read-only, SetSupportedActions is never called.
        /// </summary>
        public XmlSchemaObjectTreeNodeAction GetSupportedActions()
        {
            var action = XmlSchemaObjectTreeNodeAction.None;

            // IsReadOnly already includes this case, but returning here clears every action and
            // not only Delete.
            if (IsReadOnlyRecursive)
            {
                return action;
            }

            SetSupportedActions(ref action);

            if (IsReadOnly)
            {
                // Clears Delete whether or not the subclass set it.
                action &= ~XmlSchemaObjectTreeNodeAction.Delete;
            }

            return action;
        }

        /// <summary>
        /// The default creates nothing and returns null. DoAction uses the returned node directly,
        /// so any subclass that offers Add actions must override this.
        /// </summary>
        public virtual void AddChild(Type schemaObjectType, out IXmlSchemaObjectTreeNode treeNode)
        {
            treeNode = null;
        }

        public virtual void RemoveChild(IXmlSchemaObjectTreeNode node)
        {
        }

        /// <summary>
        /// Order: Value comes first, then the icon. Subclass overrides call this and then set Text.
        /// </summary>
        protected virtual void Init()
        {
            InitValue();

            var imageName = ImageName;
            if (!string.IsNullOrEmpty(imageName))
            {
                ImageUrl = owner.GetImageUrl(imageName);
            }
        }

        /// <summary>
        /// Runs after the base class has written the node text, so the editor appears next to the
        /// label.
        /// </summary>
        protected override void RenderPostText(HtmlTextWriter writer)
        {
            base.RenderPostText(writer);

            if (Edit)
            {
                Owner.RenderEditNode(this, writer);
            }
        }

        protected virtual void SetSupportedActions(ref XmlSchemaObjectTreeNodeAction action)
        {
        }

        /// <summary>
        /// The flag is set only after PopulateTo returns, so a throwing PopulateTo leaves the node
        /// unpopulated and the next call tries again.
        /// </summary>
        private void EnsureChildNodes()
        {
            if (!populated)
            {
                PopulateTo(ChildNodes);
                populated = true;
            }
        }

        /// <summary>
        /// Value is read from an unhandled attribute named "id" in a fixed design namespace. If no
        /// such attribute exists, Value is left unchanged. Value becomes a ValuePath segment in the
        /// tree view, where '&gt;' is the separator.
        /// </summary>
        private void InitValue()
        {
            var schemaObjectAnnotated = schemaObject as XmlSchemaAnnotated;
            if (schemaObjectAnnotated != null && schemaObjectAnnotated.UnhandledAttributes != null)
            {
                var attribute = schemaObjectAnnotated.UnhandledAttributes.FirstOrDefault(a => a.LocalName == "id" && a.NamespaceURI == "http://pmnsoft.com/sequence/2008/03/xsd/design");
                if (attribute != null)
                {
                    Value = attribute.Value;
                }
            }
        }

        /// <summary>
        /// These explicit interface members expose the TreeNode Value and Text through
        /// IXmlSchemaObjectTreeNode.
        /// </summary>
        string IXmlSchemaObjectTreeNode.Value
        {
            get { return Value; }
        }

        string IXmlSchemaObjectTreeNode.Text
        {
            get { return Text; }
        }
    }
}
