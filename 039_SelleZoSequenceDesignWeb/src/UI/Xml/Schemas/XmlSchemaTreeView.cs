/*
 * ASP.NET tree view that shows one XmlSchema, or a chosen root object within it, as a tree of
 * schema object nodes and lets the user add, name and delete objects in place. The schema is
 * fetched through the RetrieveXmlSchema event when first needed. Schema nodes are rebuilt on each
 * request by walking ValuePath segments from a fresh root, because only the rendered TreeNodes
 * survive postbacks. Adding a child puts the new node in edit mode and builds an edit template
 * inside a placeholder; the template mode is kept in view state so the template can be rebuilt on
 * the next postback and receive its AddNode command. Two hidden fields carry the scroll position
 * across postbacks.
 */
namespace SelleZo.Sequence.Design.Web.UI.Xml.Schemas
{
    using System;
    using System.ComponentModel;
    using System.Linq;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using System.Xml;
    using System.Xml.Serialization;
    using System.Xml.Schema;

    public class XmlSchemaTreeView : TreeView, IXmlSchemaTreeView
    {
        /// <summary>
        /// True once the root node has been added to Nodes; Invalidate resets it.
        /// </summary>
        private bool rootNodePopulated;

        /// <summary>
        /// Lets RenderEditNode write the editor and script only once per request, even if several
        /// nodes are in edit mode.
        /// </summary>
        private bool editNodeRendered;

        /// <summary>
        /// Set when an editor is being opened; it suppresses the scroll-restore script so
        /// EditTreeNodeReady can scroll to the editor instead.
        /// </summary>
        private bool cancelRestoreScrollPosition;

        private XmlSchemaTreeViewEditNodePlaceHolder editNodePlaceHolder;

        /// <summary>
        /// The submit script fills these hidden fields with the tree container's scroll offsets.
        /// </summary>
        private HiddenField scrollXHiddenField;

        private HiddenField scrollYHiddenField;

        private ITemplate editNameNodeTemplate;

        private ITemplate editNameAndTypeNodeTemplate;

        private XmlSchemas xmlSchemas;

        private XmlSchema xmlSchema;

        /// <summary>
        /// Null means the whole schema is the root; see XmlSchemaRootObject.
        /// </summary>
        private XmlSchemaObject xmlSchemaRootObject;

        private IXmlSchemaObjectIdGenerator idGenerator;

        /// <summary>
        /// Cache for SelectedObject. It is cleared whenever the selection changes and rebuilt on
        /// the next access.
        /// </summary>
        private IXmlSchemaObjectTreeNode selectedObject;

        private XmlSchemaObjectReadOnlyOverrides overrides;

        /// <summary>
        /// Template used for Name mode. OnBubbleEvent and RenderEditNode look inside it for a
        /// TextBox with ID EditNodeName, and for controls raising AddNode, AddNodeNext or
        /// DeleteNode commands.
        /// </summary>
        [DefaultValue(null)]
        [Browsable(false)]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [TemplateContainer(typeof(GridViewRow))]
        public ITemplate EditNameNodeTemplate
        {
            get { return editNameNodeTemplate; }
            set { editNameNodeTemplate = value; }
        }

        /// <summary>
        /// Template used for NameAndType mode. Besides EditNodeName it may hold an EditNodeType
        /// control, either a TextBox or a DropDownList.
        /// </summary>
        [DefaultValue(null)]
        [Browsable(false)]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [TemplateContainer(typeof(GridViewRow))]
        public ITemplate EditNameAndTypeNodeTemplate
        {
            get { return editNameAndTypeNodeTemplate; }
            set { editNameAndTypeNodeTemplate = value; }
        }

        internal XmlSchemas XmlSchemas
        {
            get { return xmlSchemas; }
            set { xmlSchemas = value; }
        }

        /// <summary>
        /// Raises RetrieveXmlSchema while the field is null; the handler is expected to set
        /// XmlSchema. If it does not, null is returned and the event is raised again on the next
        /// access.
        /// </summary>
        internal XmlSchema XmlSchema
        {
            get
            {
                EnsureXmlSchema();
                return xmlSchema;
            }

            set { xmlSchema = value; }
        }

        /// <summary>
        /// Falls back to the schema itself when no specific root object was assigned.
        /// </summary>
        internal XmlSchemaObject XmlSchemaRootObject
        {
            get
            {
                EnsureXmlSchema();
                return xmlSchemaRootObject ?? xmlSchema;
            }

            set { xmlSchemaRootObject = value; }
        }

        internal IXmlSchemaObjectIdGenerator IdGenerator
        {
            get { return idGenerator; }
            set { idGenerator = value; }
        }

        /// <summary>
        /// The order matters: child controls first, then root population, which also selects the
        /// root on first build, then rebuilding the schema node for the current selection.
        /// </summary>
        public IXmlSchemaObjectTreeNode SelectedObject
        {
            get
            {
                EnsureChildControls();
                EnsureRootNodePopulated();
                EnsureSelectedObject();

                return selectedObject;
            }
        }

        internal XmlSchemaObjectReadOnlyOverrides Overrides
        {
            get { return overrides; }
        }

        /// <summary>
        /// Kept in view state so AddNodeNext can repeat the same add on a later postback.
        /// </summary>
        private XmlSchemaObjectTreeNodeAction LastAction
        {
            get { return ViewState.Get<XmlSchemaObjectTreeNodeAction>("LastAction"); }
            set { ViewState.Set<XmlSchemaObjectTreeNodeAction>("LastAction", value); }
        }

        /// <summary>
        /// When true, the next request's CreateChildControls rebuilds the edit template so its
        /// controls receive posted values and raise their commands. Setting it true also suppresses
        /// the scroll restore in this request.
        /// </summary>
        private bool CreateEditNodeOnPostBack
        {
            get { return ViewState.Get<bool>("CreateEditNode"); }
            set
            {
                ViewState.Set<bool>("CreateEditNode", value);

                if (value)
                {
                    cancelRestoreScrollPosition = true;
                }
            }
        }

        /// <summary>
        /// Defaults to None when nothing is stored; any other value also cancels the scroll
        /// restore.
        /// </summary>
        private XmlSchemaObjectTreeNodeEditMode EditNodeModeOnPostBack
        {
            get
            {
                return ViewState.Get<XmlSchemaObjectTreeNodeEditMode>(
                    "EditNodeModeOnPostBack", XmlSchemaObjectTreeNodeEditMode.None);
            }

            set
            {
                ViewState.Set<XmlSchemaObjectTreeNodeEditMode>("EditNodeModeOnPostBack", value);

                if (value != XmlSchemaObjectTreeNodeEditMode.None)
                {
                    cancelRestoreScrollPosition = true;
                }
            }
        }

        public event EventHandler RetrieveXmlSchema;

        /// <summary>
        /// Returns a plain ControlCollection so this control can hold the placeholder and hidden
        /// fields added in CreateChildControls.
        /// </summary>
        protected override ControlCollection CreateControlCollection()
        {
            return new ControlCollection(this);
        }

        /// <summary>
        /// The placeholder is always created. After an add, the template matching the stored mode
        /// is built into it, and both flags are then cleared so the template is rebuilt only once.
        /// </summary>
        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            editNodePlaceHolder = new XmlSchemaTreeViewEditNodePlaceHolder();
            editNodePlaceHolder.ID = "EditNodePh";
            Controls.Add(editNodePlaceHolder);

            if (CreateEditNodeOnPostBack)
            {
                if (EditNameAndTypeNodeTemplate != null &&
                    EditNodeModeOnPostBack == XmlSchemaObjectTreeNodeEditMode.NameAndType)
                {
                    EditNameAndTypeNodeTemplate.InstantiateIn(editNodePlaceHolder);
                }
                else if (EditNameNodeTemplate != null &&
                    EditNodeModeOnPostBack == XmlSchemaObjectTreeNodeEditMode.Name)
                {
                    EditNameNodeTemplate.InstantiateIn(editNodePlaceHolder);
                }

                CreateEditNodeOnPostBack = false;
                EditNodeModeOnPostBack = XmlSchemaObjectTreeNodeEditMode.None;
            }

            // "0" is only the initial value; the posted scroll values replace it when post data is
            // loaded.
            scrollXHiddenField = new HiddenField();
            scrollXHiddenField.ID = "ScrollX";
            scrollXHiddenField.Value = "0";
            Controls.Add(scrollXHiddenField);

            scrollYHiddenField = new HiddenField();
            scrollYHiddenField.ID = "ScrollY";
            scrollYHiddenField.Value = "0";
            Controls.Add(scrollYHiddenField);
        }

        /// <summary>
        /// Handles commands bubbled up from the edit template, and only when the base TreeView did
        /// not handle them. The name and type controls are looked up in the naming container of the
        /// control that raised the command.
        /// </summary>
        protected override bool OnBubbleEvent(object source, EventArgs e)
        {
            if (!base.OnBubbleEvent(source, e))
            {
                var commandEventArgs = e as CommandEventArgs;
                if (commandEventArgs != null)
                {
                    if (commandEventArgs.CommandName == "AddNode" ||
                        commandEventArgs.CommandName == "AddNodeNext")
                    {
                        var container = ((Control)source).NamingContainer;

                        string nodeName = null;
                        string nodeType = null;

                        var en = container.FindControl("EditNodeName") as TextBox;
                        if (en != null)
                        {
                            nodeName = en.Text;
                        }

                        var nodeTypeControl = container.FindControl("EditNodeType");
                        if (nodeTypeControl is TextBox)
                        {
                            nodeType = ((TextBox)nodeTypeControl).Text;
                        }
                        else if (nodeTypeControl is DropDownList)
                        {
                            // After the chosen type is read, the drop-down is reset to the blank
                            // first item so the next editor starts empty.
                            nodeType = ((DropDownList)nodeTypeControl).SelectedValue;
                            ((DropDownList)nodeTypeControl).SelectedIndex = 0;
                        }

                        // Applies to the current selection, which DoAction set to the newly added
                        // node.
                        UpdateSelectedNode(nodeName, nodeType);

                        if (commandEventArgs.CommandName == "AddNode")
                        {
                            editNodePlaceHolder.Controls.Clear();
                        }
                        else
                        {
                            // AddNodeNext selects the parent of the node just named and repeats
                            // the last action, so the user gets a new sibling of the same kind.
                            SetSelectedNode(SelectedNode.Parent);
                            DoAction(LastAction);
                        }

                        // Only the add commands stop bubbling; after handling DeleteNode the
                        // method still returns false.
                        return true;
                    }
                    else if (commandEventArgs.CommandName == "DeleteNode")
                    {
                        DoAction(XmlSchemaObjectTreeNodeAction.Delete);
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Returns an app-relative path under a fixed image folder.
        /// </summary>
        internal string GetImageUrl(string imageName)
        {
            return "~/Web/UI/Resources/Images/Xml/Schemas/" + imageName;
        }

        /// <summary>
        /// Records the action, then resolves both the schema node and the rendered TreeNode for the
        /// current selection. Delete removes the object through the schema parent node and drops
        /// the TreeNode. An add creates the child node in edit mode, opens its editor and selects
        /// it.
        /// </summary>
        internal void DoAction(XmlSchemaObjectTreeNodeAction action)
        {
            LastAction = action;

            var treeNode = SelectedObject;
            if (treeNode != null)
            {
                var node = GetSelectedNode();

                if (action == XmlSchemaObjectTreeNodeAction.Delete)
                {
                    treeNode.Parent.RemoveChild(treeNode);

                    // The parent is selected before the TreeNode is removed, so the selection
                    // never points at a detached node.
                    SetSelectedNode(node.Parent);

                    node.Parent.ChildNodes.Remove(node);
                    editNodePlaceHolder.Controls.Clear();
                }
                else
                {
                    Type schemaObjectType = null;

                    switch (action)
                    {
                        case XmlSchemaObjectTreeNodeAction.AddElement:
                            schemaObjectType = typeof(XmlSchemaElement);
                            break;
                        case XmlSchemaObjectTreeNodeAction.AddGroup:
                            schemaObjectType = typeof(XmlSchemaGroup);
                            break;
                        case XmlSchemaObjectTreeNodeAction.AddAny:
                            schemaObjectType = typeof(XmlSchemaAny);
                            break;
                        case XmlSchemaObjectTreeNodeAction.AddAttribute:
                            schemaObjectType = typeof(XmlSchemaAttribute);
                            break;
                        case XmlSchemaObjectTreeNodeAction.AddAttributeGroup:
                            schemaObjectType = typeof(XmlSchemaAttributeGroup);
                            break;
                        case XmlSchemaObjectTreeNodeAction.AddAnyAttribute:
                            schemaObjectType = typeof(XmlSchemaAnyAttribute);
                            break;
                        case XmlSchemaObjectTreeNodeAction.AddAll:
                            schemaObjectType = typeof(XmlSchemaAll);
                            break;
                        case XmlSchemaObjectTreeNodeAction.AddChoice:
                            schemaObjectType = typeof(XmlSchemaChoice);
                            break;
                        case XmlSchemaObjectTreeNodeAction.AddSequence:
                            schemaObjectType = typeof(XmlSchemaSequence);
                            break;
                        case XmlSchemaObjectTreeNodeAction.AddSimpleType:
                            schemaObjectType = typeof(XmlSchemaSimpleType);
                            break;
                        case XmlSchemaObjectTreeNodeAction.AddComplexType:
                            schemaObjectType = typeof(XmlSchemaComplexType);
                            break;
                    }

                    // A null Expanded means not yet decided and is treated as collapsed; expanding
                    // makes the new child visible.
                    if (node.Expanded == null || (bool)!node.Expanded)
                    {
                        node.Expand();
                    }

                    IXmlSchemaObjectTreeNode newTreeNode;
                    treeNode.AddChild(schemaObjectType, out newTreeNode);
                    // Links the new schema object to its parent object.
                    newTreeNode.SchemaObject.Parent = treeNode.SchemaObject;
                    newTreeNode.Edit = true;

                    // These flags make the next postback rebuild the same template, and they also
                    // cancel the scroll restore.
                    EditNodeModeOnPostBack = newTreeNode.EditMode;
                    CreateEditNodeOnPostBack = true;
                    editNodePlaceHolder.Controls.Clear();

                    // The template is also built now, so this response can render the editor.
                    if (newTreeNode.EditMode == XmlSchemaObjectTreeNodeEditMode.NameAndType)
                    {
                        EditNameAndTypeNodeTemplate.InstantiateIn(editNodePlaceHolder);
                    }
                    else if (newTreeNode.EditMode == XmlSchemaObjectTreeNodeEditMode.Name)
                    {
                        EditNameNodeTemplate.InstantiateIn(editNodePlaceHolder);
                    }

                    // The parent's label is refreshed because adding a child may change it.
                    treeNode.Refresh();
                    node.Text = treeNode.Text;

                    // The new node must also be a TreeNode to be placed in the rendered tree.
                    var nn = (TreeNode)newTreeNode;
                    node.ChildNodes.Add(nn);

                    SetSelectedNode(nn);
                }
            }
        }

        internal void SetOverrides(XmlSchemaObjectReadOnlyOverrides overrides)
        {
            this.overrides = overrides;
        }

        /// <summary>
        /// Called from a node's RenderPostText. With an edit mode, it renders the placeholder
        /// inline and targets the EditNodeName TextBox; otherwise it writes an empty span with a
        /// new unique id as the target. The script defines EditTreeNodeReady, which focuses the
        /// target if it is an input. It then adds up offsetLeft and offsetTop from the target up to
        /// the tree element and scrolls the tree's parent element by those totals. Braces are
        /// doubled because of string.Format.
        /// </summary>
        internal void RenderEditNode(IXmlSchemaObjectTreeNode node, HtmlTextWriter writer)
        {
            if (!editNodeRendered)
            {
                string editControlClientId = null;

                if (node.EditMode != XmlSchemaObjectTreeNodeEditMode.None)
                {
                    editNodePlaceHolder.ShouldRender = true;
                    editNodePlaceHolder.RenderControl(writer);

                    var nodeNameControl = editNodePlaceHolder.FindControl("EditNodeName");
                    if (nodeNameControl is TextBox)
                    {
                        editControlClientId = nodeNameControl.ClientID;
                    }
                }
                else 
                {
                    editControlClientId = "n" + Guid.NewGuid().ToString("N");
                    writer.Write("<span id=\"" + editControlClientId + "\"></span>");
                }

                writer.Write(string.Format(@"<script type=""text/javascript"">
//<![CDATA[
    function EditTreeNodeReady()
    {{
        if (document.getElementById(""{0}"").tagName == ""INPUT"")
        {{
            document.getElementById(""{0}"").focus();
        }}

        var left = 0;
        var top = 0;
        var e = document.getElementById(""{0}"");
        while (e && e.id != ""{1}"")
        {{
            left += e.offsetLeft;
            top += e.offsetTop;
            e = e.parentElement;
        }}
        document.getElementById(""{1}"").parentElement.scrollLeft = left;
        document.getElementById(""{1}"").parentElement.scrollTop = top;
    }}
//]]>
</script>
", editControlClientId, ClientID));

                editNodeRendered = true;
            }
        }

        /// <summary>
        /// If child controls had not been created before base.OnInit, the flag is reset afterwards
        /// so CreateChildControls runs later, when the view-state flags it reads are available.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            var controlsCreated = ChildControlsCreated;

            base.OnInit(e);

            if (!controlsCreated)
            {
                ChildControlsCreated = false;
            }

            // Nodes start collapsed and their children are fetched by client callback, which
            // raises OnTreeNodePopulate. The '>' separator is used to split ValuePath, so node
            // Values must not contain '>'.
            ExpandDepth = 0;
            EnableClientScript = true;
            PopulateNodesFromClient = true;
            ShowExpandCollapse = true;
            PathSeparator = '>';
        }

        /// <summary>
        /// The root is populated before the scripts are registered and before the base prerender.
        /// </summary>
        protected override void OnPreRender(EventArgs e)
        {
            EnsureRootNodePopulated();

            RegisterClientScripts();

            base.OnPreRender(e);
        }

        /// <summary>
        /// Fills the requested node from a freshly resolved schema node. The base method is not
        /// called, so page-level TreeNodePopulate handlers are not raised.
        /// </summary>
        protected override void OnTreeNodePopulate(TreeNodeEventArgs e)
        {
            PopulateChildNode(e.Node);
        }

        protected override void OnSelectedNodeChanged(EventArgs e)
        {
            selectedObject = null;

            base.OnSelectedNodeChanged(e);
        }

        /// <summary>
        /// The cache is cleared only when the selection actually changes. The node must not be
        /// null. The base handler is called directly, so SelectedNodeChanged reaches page handlers
        /// without going through this class's override.
        /// </summary>
        internal void SetSelectedNode(TreeNode node)
        {
            if (SelectedNode != node)
            {
                selectedObject = null;
            }

            node.Selected = true;

            base.OnSelectedNodeChanged(EventArgs.Empty);
        }

        /// <summary>
        /// Clears the tree; the next EnsureRootNodePopulated builds it again from the schema.
        /// </summary>
        internal void Invalidate()
        {
            rootNodePopulated = false;
            Nodes.Clear();
        }

        /// <summary>
        /// Updates the labels of the nodes already rendered from a fresh node tree while keeping
        /// their expansion state. The root object must be an XmlSchema or an XmlSchemaElement.
        /// </summary>
        internal void Refresh()
        {
            EnsureChildControls();

            if (Nodes.Count > 0)
            {
                IXmlSchemaObjectTreeNode root = null;
                if (XmlSchemaRootObject is XmlSchema)
                {
                    root = new XmlSchemaTreeNode(this, (XmlSchema)XmlSchemaRootObject);
                }
                else
                {
                    root = new XmlSchemaElementTreeNode(this, (XmlSchemaElement)XmlSchemaRootObject);
                }

                Refresh(Nodes[0].ChildNodes, root);
            }
        }

        private void EnsureXmlSchema()
        {
            if (xmlSchema == null)
            {
                OnRetrieveXmlSchema();
            }
        }

        private void OnRetrieveXmlSchema()
        {
            if (RetrieveXmlSchema != null)
            {
                RetrieveXmlSchema(this, EventArgs.Empty);
            }
        }

        private void RegisterClientScripts()
        {
            Page.ClientScript.RegisterOnSubmitStatement(
                typeof(XmlSchemaTreeView),
                "saveScrollPosition",
                string.Format(
                    "document.getElementById(\"{1}\").value=document.getElementById(\"{0}\").parentElement.scrollLeft;" +
                    "document.getElementById(\"{2}\").value=document.getElementById(\"{0}\").parentElement.scrollTop;",
                    ClientID,
                    scrollXHiddenField.ClientID,
                    scrollYHiddenField.ClientID));

            if (!cancelRestoreScrollPosition)
            {
                Page.ClientScript.RegisterStartupScript(
                    typeof(XmlSchemaTreeView),
                    "restoreScrollPosition",
                    string.Format(
                        "document.getElementById(\"{0}\").parentElement.scrollLeft=document.getElementById(\"{1}\").value;" +
                        "document.getElementById(\"{0}\").parentElement.scrollTop=document.getElementById(\"{2}\").value;",
                        ClientID,
                        scrollXHiddenField.ClientID,
                        scrollYHiddenField.ClientID),
                    true);
            }

            Page.ClientScript.RegisterStartupScript(
                typeof(XmlSchemaTreeView),
                "editTreeNodeReadyCall",
                "if (\"function\" == typeof(CustomEditTreeNodeReady)) { CustomEditTreeNodeReady(); } else if (\"function\" == typeof(EditTreeNodeReady)) { EditTreeNodeReady(); }",
                true);
        }

        /// <summary>
        /// Matches rendered nodes to schema nodes by Value. Only expanded matches are descended
        /// into; unmatched nodes keep their old text.
        /// </summary>
        private void Refresh(TreeNodeCollection coll, IXmlSchemaObjectTreeNode xmlSchemaObjectTreeNode)
        {
            foreach (TreeNode node in coll)
            {
                IXmlSchemaObjectTreeNode sibling;

                if (xmlSchemaObjectTreeNode.TryGetByValue(node.Value, out sibling))
                {
                    node.Text = sibling.Text;

                    if (node.Expanded == null)
                    {
                        continue;
                    }
                    else
                    {
                        if ((bool)node.Expanded)
                        {
                            Refresh(node.ChildNodes, sibling);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns without setting the flag when there is no root object, so a later call tries
        /// again. The root is filled eagerly rather than on demand, then expanded and selected.
        /// </summary>
        private void PopulateRootNode()
        {
            if (!rootNodePopulated)
            {
                var rootNode = XmlSchemaRootObjectToNode();

                if (rootNode == null)
                {
                    return;
                }

                Nodes.Add((TreeNode)rootNode);
                rootNodePopulated = true;

                rootNode.Populate();
                ((TreeNode)rootNode).PopulateOnDemand = false;
                ((TreeNode)rootNode).Expand();
                SetSelectedNode((TreeNode)rootNode);
            }
        }

        /// <summary>
        /// Example: ValuePath "s&gt;a&gt;b" splits into ["s","a","b"]. Segment 0 is the root, so
        /// lookups start at "a" and then "b" from a fresh root node, and that node fills the
        /// requested TreeNode. If any segment is missing, nothing is added.
        /// </summary>
        private void PopulateChildNode(TreeNode parentNode)
        {
            var values = parentNode.ValuePath.Split(PathSeparator);
            var current = XmlSchemaRootObjectToNode();
            for (int i = 1; i < values.Length; i++)
            {
                IXmlSchemaObjectTreeNode child;
                if (!current.TryGetByValue(values[i], out child))
                {
                    return;
                }

                current = child;
            }

            current.PopulateTo(parentNode.ChildNodes);
        }

        /// <summary>
        /// A schema root gets an XmlSchemaTreeNode; any other root object goes through
        /// XsdUtil.CreateNode.
        /// </summary>
        private IXmlSchemaObjectTreeNode XmlSchemaRootObjectToNode()
        {
            var schemaObject = XmlSchemaRootObject;
            if (schemaObject == null)
            {
                return null;
            }

            if (schemaObject is XmlSchema)
            {
                return new XmlSchemaTreeNode(this, (XmlSchema)schemaObject);
            }
            else
            {
                return (IXmlSchemaObjectTreeNode)XsdUtil.CreateNode(schemaObject, this);
            }
        }

        private void EnsureRootNodePopulated()
        {
            if (Nodes.Count == 0)
            {
                PopulateRootNode();
            }
        }

        /// <summary>
        /// Uses the same ValuePath walk as PopulateChildNode. If a segment is missing, the cache
        /// stays null and the next access tries again.
        /// </summary>
        private void EnsureSelectedObject()
        {
            if (selectedObject == null)
            {
                var node = GetSelectedNode();
                if (node != null)
                {
                    var values = node.ValuePath.Split(PathSeparator);
                    var current = XmlSchemaRootObjectToNode();
                    for (int i = 1; i < values.Length; i++)
                    {
                        IXmlSchemaObjectTreeNode child;
                        if (!current.TryGetByValue(values[i], out child))
                        {
                            return;
                        }

                        current = child;
                    }

                    selectedObject = current;
                }
            }
        }

        /// <summary>
        /// Writes the posted name and type through the node's Name and Type properties when they
        /// exist; a node without one of them simply skips it. The node and its TreeNode label are
        /// then refreshed.
        /// </summary>
        private void UpdateSelectedNode(string nodeName, string nodeType)
        {
            var provider = TypeDescriptor.GetProvider(SelectedObject);
            var descriptor = provider.GetTypeDescriptor(selectedObject);

            var name = descriptor.GetProperties().OfType<PropertyDescriptor>().FirstOrDefault(p => p.Name == "Name");
            if (name != null)
            {
                name.SetValue(SelectedObject, nodeName);
            }

            var type = descriptor.GetProperties().OfType<PropertyDescriptor>().FirstOrDefault(p => p.Name == "Type");
            if (type != null)
            {
                type.SetValue(SelectedObject, nodeType);
            }

            SelectedObject.Refresh();
            GetSelectedNode().Text = SelectedObject.Text;
        }

        /// <summary>
        /// SelectedNode can be null even when a node is marked Selected, so this falls back to a
        /// search of the whole tree.
        /// </summary>
        private TreeNode GetSelectedNode()
        {
            var selectedNode = SelectedNode;

            if (selectedNode == null)
            {
                selectedNode = FindSelectedNode(Nodes);
            }

            return selectedNode;
        }

        /// <summary>
        /// Depth-first, parent before children; returns the first node marked Selected, or null.
        /// </summary>
        private TreeNode FindSelectedNode(TreeNodeCollection nodes)
        {
            if (nodes != null)
            {
                foreach (TreeNode node in nodes)
                {
                    if (node.Selected)
                    {
                        return node;
                    }
                    else
                    {
                        var foundNode = FindSelectedNode(node.ChildNodes);
                        if (foundNode != null)
                        {
                            return foundNode;
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// These explicit interface members expose the internal schema properties and the selection
        /// through IXmlSchemaTreeView.
        /// </summary>
        XmlSchemas IXmlSchemaTreeView.XmlSchemas
        {
            get { return XmlSchemas; }
        }

        XmlSchema IXmlSchemaTreeView.XmlSchema
        {
            get { return XmlSchema; }
        }

        XmlSchemaObject IXmlSchemaTreeView.XmlSchemaRootObject
        {
            get { return XmlSchemaRootObject; }
        }

        IXmlSchemaObjectTreeNode IXmlSchemaTreeView.SelectedObject
        {
            get { return SelectedObject; }
        }
    }
}
