/*
 * Hosts a schema editing screen made of a tree of schema objects, a property grid for the selected
 * node and a toolbar of actions. Schemas are pulled lazily through RetrieveXmlSchema. On the way
 * in, the selected schema is rewritten so its XSD elements carry a design prefix declaration and
 * generated sqd:id attributes, and Clean strips these again. Selection changes drive the grid and
 * toolbar. Grid edits trigger a client-side click on a hidden button, which refreshes the tree.
 * Styles and flags live in ViewState.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

using SelleZo.Sequence.Web.Utility;

using XmlSchema = System.Xml.Schema.XmlSchema;

namespace SelleZo.Sequence.Design.Web.UI.Xml.Schemas
{
    public class XmlSchemaEditor : UserControl, IXmlSchemaObjectIdGenerator
    {
        /// <summary>
        /// Null until it is assigned or fetched through RetrieveXmlSchema; every getter path goes
        /// through EnsureXmlSchemas.
        /// </summary>
        private XmlSchemas xmlSchemas;
        /// <summary>
        /// Index of the one schema that is edited; only that entry is touched by XmlSchemasIn and
        /// Clean.
        /// </summary>
        private int selectedXmlSchemaIndex;
        /// <summary>
        /// Created lazily over ViewState by EnsureControlStyle, so style settings persist across
        /// postbacks.
        /// </summary>
        private PanelStyle controlStyle;
        private IXmlSchemaObjectIdGenerator idGenerator;

        protected Button RefreshTreeView;
        protected Panel XmlSchemaEditorPanel;
        protected XmlSchemaTreeToolbar XmlShemaTreeToolBar;
        protected XmlSchemaTreeView XmlSchemaTree;
        protected WebControls.PropertyGrid XmlShemaTreeNodePropertyGrid;

        public XmlSchemaEditor()
        {
        }
        
        public XmlSchemas XmlSchemas
        {
            get
            {
                EnsureXmlSchemas();
                return this.xmlSchemas;
            }
            // Assigning runs the id rewrite at once on the schema at SelectedXmlSchemaIndex, so
            // the index has to be set before the schemas are.
            set
            {
                this.xmlSchemas = value;
                XmlSchemasIn();
            }
        }

        public int SelectedXmlSchemaIndex
        {
            get { return this.selectedXmlSchemaIndex; }
            set { this.selectedXmlSchemaIndex = value; }
        }
        
        public XmlSchema SelectedXmlSchema
        {
            get
            {
                EnsureXmlSchemas();
                EnsureChildControls();
                // The stored index is used as is, with no range check.
                return XmlSchemas[SelectedXmlSchemaIndex];
            }
        }
        
        public XmlSchemaObject SelectedXmlSchemaRootObject
        {
            get
            {
                EnsureXmlSchemas();
                // The root object is kept by the tree, not by this control.
                return this.XmlSchemaTree.XmlSchemaRootObject;
            }
            set
            {
                this.XmlSchemaTree.XmlSchemaRootObject = value;
            }
        }

        #region Styles

        /// <summary>
        /// Hides the base Style. The returned PanelStyle is merged into the editor panel at render
        /// time, and the size and class properties below are shortcuts onto it.
        /// </summary>
        public new Style Style
        {
            get
            {
                EnsureControlStyle();
                return this.controlStyle;
            }
        }

        public ScrollBars ScrollBars
        {
            get
            {
                EnsureControlStyle();
                return this.controlStyle.ScrollBars;
            }
            set
            {
                EnsureControlStyle();
                this.controlStyle.ScrollBars = value;
            }
        }

        public Unit Height
        {
            get
            {
                EnsureControlStyle();
                return this.controlStyle.Height;
            }
            set
            {
                EnsureControlStyle();
                this.controlStyle.Height = value;
            }
        }

        public Unit Width
        {
            get
            {
                EnsureControlStyle();
                return this.controlStyle.Width;
            }
            set
            {
                EnsureControlStyle();
                this.controlStyle.Width = value;
            }
        }

        public virtual string CssClass
        {
            get
            {
                EnsureControlStyle();
                return this.controlStyle.CssClass;
            }
            set
            {
                EnsureControlStyle();
                this.controlStyle.CssClass = value;
            }
        }

        #endregion

        public event System.EventHandler<XmlSchemaEventArgs> RetrieveXmlSchema;
        public event EventHandler XmlSchemaLoaded;
        
        public bool ShowSaveButton
        {
            get { return this.ViewState.Get<bool>("ShowAddButton"); }
            set { this.ViewState.Set<bool>("ShowAddButton", value); }
        }

        /// <summary>
        /// The default generator is built over this control's ViewState; assigning another one
        /// replaces it.
        /// </summary>
        internal IXmlSchemaObjectIdGenerator IdGenerator
        {
            get
            {
                if (this.idGenerator == null)
                    this.idGenerator = new XmlSchemaObjectIdGenerator(this.ViewState);

                return this.idGenerator;
            }
            set
            {
                this.idGenerator = value;
            }
        }

        public bool ShowCloseButton
        {
            get { return this.ViewState.Get<bool>("ShowCloseButton"); }
            set { this.ViewState.Set<bool>("ShowCloseButton", value); }
        }

        /// <summary>
        /// Set on the first PreRender and kept in ViewState.
        /// </summary>
        protected bool Initialized
        {
            get { return this.ViewState.Get<bool>("Initialized"); }
            set { this.ViewState.Set<bool>("Initialized", value); }
        }
   
        /// <summary>
        /// Makes sure the child controls and their event wiring exist before the tree is asked to
        /// refresh.
        /// </summary>
        internal void Refresh()
        {
            EnsureChildControls();
            XmlSchemaTree.Refresh();
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            // Adds the editor stylesheet to the page header, which needs the page to have a
            // server-side head.
            var link = new HtmlLink();
            link.Href = "~/Web/UI/Resources/Styles/Xml/Schemas/Default.css";
            link.Attributes.Add("rel", "stylesheet");
            link.Attributes.Add("type", "text/css");

            this.Page.Header.Controls.Add(link);
        }

        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            // The editor registers itself as the tree's id generator; the explicit interface
            // members at the end forward to IdGenerator.
            this.XmlSchemaTree.SelectedNodeChanged += OnXmlSchemaTreeSelectedNodeChanged;
            this.XmlSchemaTree.IdGenerator = this;
            this.XmlSchemaTree.RetrieveXmlSchema += OnXmlShemaTreeRetrieveXmlSchema;
            
            this.XmlShemaTreeNodePropertyGrid.RetrieveSelectedObject += OnPropertyGridRetrieveSelectedObject;
            this.XmlShemaTreeNodePropertyGrid.RefreshView += OnXmlShemaTreeNodePropertyGridRefreshView;

            this.XmlShemaTreeToolBar.ItemCommand += OnXmlShemaTreeToolBarItemCommand;
            this.XmlShemaTreeToolBar.ValidateClick += OnXmlShemaTreeToolBarValidateClick;
            this.XmlShemaTreeToolBar.SaveClick += OnXmlShemaTreeToolBarSaveClick;
            
            // The hidden refresh button is the server end of the client click scripted in
            // OnXmlShemaTreeNodePropertyGridRefreshView.
            this.RefreshTreeView.Click += OnRefreshTreeViewClick;
        }

        protected override void OnPreRender(EventArgs e)
        {
            if (!Initialized)
            {
                Initialized = true;
            }
            // The toolbar is refreshed on every request, so its buttons match the node selected at
            // that point.
            RefreshXmlShemaTreeToolBar();
            this.RegisterControlOnClient(XmlSchemaTree);
            base.OnPreRender(e);
        }
        
        internal void Invalidate()
        {
            XmlShemaTreeNodePropertyGrid.Invalidate();
            XmlSchemaTree.Invalidate();
        }
        
        internal void SetOverrides(XmlSchemaObjectReadOnlyOverrides overrides)
        {
            XmlSchemaTree.SetOverrides(overrides);
        }
        
        internal void SetXmlSchemaObjectTreeNodeActionOverrides(XmlSchemaObjectReadOnlyOverrides overrides)
        {
        }
        
        protected override void Render(HtmlTextWriter writer)
        {
            // Style settings are applied to the panel only now, so values set anywhere earlier in
            // the request still take effect.
            this.XmlSchemaEditorPanel.ControlStyle.MergeWith(this.Style);
            base.Render(writer);
        }

        private void OnXmlShemaTreeToolBarSaveClick(object sender, EventArgs e)
        {
            
        }
        
        private void OnXmlShemaTreeToolBarValidateClick(object sender, EventArgs e)
        {
            // With both flags on, the user gets an alert for success and for a compile error.
            CompileSchema(true, true);
        }
        
        private void OnRefreshTreeViewClick(object sender, EventArgs e)
        {
            XmlSchemaTree.Refresh(); 
        }
        
        private void OnXmlShemaTreeNodePropertyGridRefreshView(object sender, EventArgs e)
        {
            // Scripts a click on the hidden RefreshTreeView button once the page loads in the
            // browser. That click posts back and refreshes the tree after a property edit.
            ScriptManager.RegisterStartupScript(
                        this.Page,
                        typeof(Control),
                        "refreshTree",
                        string.Format("document.getElementById(\"{0}\").click()", RefreshTreeView.ClientID),
                        true);
        }
        
        private void RefreshXmlShemaTreeToolBar()
        {
            if (!ShowSaveButton)
                XmlShemaTreeToolBar.HideSaveButton();

            if (!ShowCloseButton)
                XmlShemaTreeToolBar.HideCloseButton();

            var selectedObject = XmlSchemaTree.SelectedObject;
            // With no selected node the toolbar gets None, so no node action is offered.
            var action = XmlSchemaObjectTreeNodeAction.None;

            if (selectedObject != null)
                action = selectedObject.GetSupportedActions();

            XmlShemaTreeToolBar.SetSupportedActions(action);
        }

        void OnXmlSchemaTreeSelectedNodeChanged(object sender, EventArgs e)
        {
            var selectedObject = XmlSchemaTree.SelectedObject;
            // The grid and toolbar follow the new selection within the same postback.
            XmlShemaTreeNodePropertyGrid.SelectedObject = selectedObject;
            RefreshXmlShemaTreeToolBar();
        }
        
        private void OnXmlShemaTreeToolBarItemCommand(object sender, XmlSchemaObjectTreeNodeActionEventArgs e)
        {
            // Toolbar commands are passed to the tree unchanged.
            XmlSchemaTree.DoAction(e.Action);
        }
        
        private void OnPropertyGridRetrieveSelectedObject(object sender, EventArgs e)
        {
            XmlShemaTreeNodePropertyGrid.SelectedObject = XmlSchemaTree.SelectedObject;
        }
        
        private void EnsureXmlSchemas()
        {
            // Fetches only while the field is null; a handler that returns no schemas leaves it
            // null, so the next access asks again.
            if (this.xmlSchemas == null)
                OnRetrieveXmlSchemas();
        }
        
        private void OnRetrieveXmlSchemas()
        {
            if (RetrieveXmlSchema != null)
            {
                var args = new XmlSchemaEventArgs();

                // The handler fills both the schemas and the selected index. The index is copied
                // first because XmlSchemasIn reads it.
                RetrieveXmlSchema(this, args);

                this.selectedXmlSchemaIndex = args.SelectedXmlSchemaIndex;
                this.xmlSchemas = args.XmlSchemas;

                // XmlSchemaLoaded fires only when the handler supplied schemas.
                if (this.xmlSchemas != null)
                {
                    XmlSchemasIn();
                    OnXmlSchemaLoaded();
                }
            }
        }
        
        private void OnXmlSchemaLoaded()
        {
            if (XmlSchemaLoaded != null)
                XmlSchemaLoaded(this, EventArgs.Empty);
        }
        
        private void OnXmlShemaTreeRetrieveXmlSchema(object sender, EventArgs e)
        {
            // Answers the tree's request for data with the whole set, the selected schema and the
            // current root object.
            XmlSchemaTree.XmlSchemas = XmlSchemas;
            XmlSchemaTree.XmlSchema = SelectedXmlSchema;
            XmlSchemaTree.XmlSchemaRootObject = SelectedXmlSchemaRootObject;
        }
        
        private void XmlSchemasIn()
        {
            // For three schemas and an index of 1, only schemas[1] is rewritten; the others stay
            // as they are.
            for (int i = 0; i < this.xmlSchemas.Count; i++)
            {
                if (i == this.SelectedXmlSchemaIndex)
                    this.xmlSchemas[i] = XmlSchemaIn(this.xmlSchemas[i]);
            }
        }
        
        /// <summary>
        /// Round-trips the schema through XML. It writes the schema to a stream and copies it node
        /// by node, with whitespace dropped and indentation added. Design markup is added during
        /// the copy, and the result is read back as a new XmlSchema object.
        /// </summary>
        private XmlSchema XmlSchemaIn(XmlSchema schema)
        {
            var stringBulrder = new StringBuilder();
            schema.Write(new StringWriter(stringBulrder));

            using (var readStream = new MemoryStream())
            using (var writeStream = new MemoryStream())
            {
                schema.Write(readStream);
                readStream.Flush();
                readStream.Position = 0;

                var readerSettings = new XmlReaderSettings();
                var writerSettings = new XmlWriterSettings();
                readerSettings.IgnoreWhitespace = true;
                writerSettings.Indent = true;

                using (var reader = XmlReader.Create(readStream, readerSettings))
                using (var writer = XmlWriter.Create(writeStream, writerSettings))
                {
                    while (reader.Read())
                    {
                        if (reader.NodeType == XmlNodeType.XmlDeclaration)
                        {
                            writer.WriteStartDocument();
                        }
                        else if (reader.NodeType == XmlNodeType.Element)
                        {
                            writer.WriteStartElement(reader.Prefix, reader.LocalName, reader.NamespaceURI);
                            // Stays true until an attribute shows the design namespace is already
                            // there. On the schema element that is a declaration whose value is
                            // the namespace URI; elsewhere it is an attribute in that namespace.
                            // True means the markup still has to be added.
                            var hasSequenceNamespace = true;
                            var attributes = new List<System.Xml.XmlQualifiedName>();
                            
                            if (reader.HasAttributes)
                            {
                                var localName = reader.LocalName;
                                for (int i=0; i < reader.AttributeCount; i++)
                                {
                                    reader.MoveToAttribute(i);

                                    if (hasSequenceNamespace)
                                    {
                                        if (localName == "schema")
                                            hasSequenceNamespace = reader.Value != "http://galvirix.com/sequence/2008/03/xsd/design";
                                        else
                                            hasSequenceNamespace = reader.NamespaceURI != "http://galvirix.com/sequence/2008/03/xsd/design";
                                    }
                                    attributes.Add(new System.Xml.XmlQualifiedName(reader.LocalName, reader.NamespaceURI));
                                }

                                // MoveToContent takes the reader from the last attribute back to
                                // its element. WriteAttributes then copies all attributes, and the
                                // IsEmptyElement check below reads the element.
                                reader.MoveToContent();
                                writer.WriteAttributes(reader, true);
                                reader.MoveToContent();
                            }

                            // Only elements in the XSD namespace get design markup. The schema
                            // root gets the sqd prefix declaration, and the listed particle,
                            // attribute and type elements get a newly generated sqd:id.
                            if (reader.NamespaceURI == XmlSchema.Namespace)
                            {
                                Action<XmlWriter> addXmlnsAttribute = null;

                                // Try to minimize the addition of XmLns attribute
                                if (reader.LocalName == "schema")
                                {
                                    addXmlnsAttribute = (w) => w.WriteAttributeString("xmlns", "sqd", "", "http://galvirix.com/sequence/2008/03/xsd/design");
                                }
                                else if (reader.LocalName == "element" ||
                                            reader.LocalName == "group" ||
                                            reader.LocalName == "any" ||
                                            reader.LocalName == "attribute" ||
                                            reader.LocalName == "attributeGroup" ||
                                            reader.LocalName == "anyAttribute" ||
                                            reader.LocalName == "all" ||
                                            reader.LocalName == "choice" ||
                                            reader.LocalName == "sequence" ||
                                            reader.LocalName == "complexType" ||
                                            reader.LocalName == "simpleType" ||
                                            reader.LocalName == "anyAttribute")
                                {
                                    addXmlnsAttribute = (w) => w.WriteAttributeString("sqd", "id", "http://galvirix.com/sequence/2008/03/xsd/design", IdGenerator.NewId());
                                }

                                if (hasSequenceNamespace && addXmlnsAttribute != null)
                                    addXmlnsAttribute(writer);
                            }

                            // Empty elements have no EndElement node, so they are closed here.
                            if (reader.IsEmptyElement)
                            {
                                writer.WriteEndElement();
                            }
                        }
                        else if (reader.NodeType == XmlNodeType.EndElement)
                        {
                            writer.WriteEndElement();
                        }
                        else if (reader.HasValue)
                        {
                            writer.WriteValue(reader.Value);
                        }
                        else
                        {
                            // Nodes without a value are copied whole as raw outer XML.
                            writer.WriteRaw(reader.ReadOuterXml());
                        }
                    }
                }

                writeStream.Flush();
                writeStream.Position = 0;

                // The rewritten stream is read back without a validation handler.
                return XmlSchema.Read(writeStream, null);
            }
        }

        private void CompileSchema()
        {
            CompileSchema(false, false);
        }
        
        /// <summary>
        /// Compiles the whole set, not just the selected schema, and returns true only when Compile
        /// throws no XmlSchemaException. Both messages share one script key, so at most one alert
        /// is registered per request.
        /// </summary>
        private bool CompileSchema(bool registerMessage, bool registerErrorMessage)
        {
            var isValid = false;

            try
            {
                XmlSchemas.Compile(null, true);

                if (registerMessage)
                {
                    ScriptManager.RegisterStartupScript(
                        this.Page,
                        typeof(Control),
                        "compileMessage",
                        "alert(\"XML Schema is valid.\");",
                        true);
                }

                isValid = true;
            }
            catch (XmlSchemaException ex)
            {
                if (registerErrorMessage)
                {
                    ScriptManager.RegisterStartupScript(
                        this.Page,
                        typeof(Control),
                        "compileMessage",
                        string.Format("alert({0});", JsUtil.EncloseJsValueString(ex.Message)),
                        true);
                }
            }

            return isValid;
        }
        
        /// <summary>
        /// Reverses XmlSchemasIn on the given collection, again only at SelectedXmlSchemaIndex, so
        /// callers must pass schemas laid out the same way.
        /// </summary>
        internal void Clean(XmlSchemas xmlSchemas)
        {
            for (int i = 0; i < xmlSchemas.Count; i++)
            {
                if (i == this.SelectedXmlSchemaIndex)
                    xmlSchemas[i] = XmlSchemaOut(xmlSchemas[i]);
            }
        }
        
        /// <summary>
        /// Does the same node-by-node copy as XmlSchemaIn, but drops design markup. Every attribute
        /// in the design namespace goes, and so does every attribute whose value is that namespace
        /// URI. This removes both the sqd:id attributes and the prefix declaration.
        /// </summary>
        private static XmlSchema XmlSchemaOut(XmlSchema xmlSchema)
        {
            using (var readStream = new MemoryStream())
            using (var writeStream = new MemoryStream())
            {
                xmlSchema.Write(readStream);
                readStream.Flush();
                readStream.Position = 0;

                var readerSettings = new XmlReaderSettings();
                var writerSettings = new XmlWriterSettings();
                readerSettings.IgnoreWhitespace = true;
                writerSettings.Indent = true;

                using (var reader = XmlReader.Create(readStream, readerSettings))
                using (var writer = XmlWriter.Create(writeStream, writerSettings))
                {
                    while (reader.Read())
                    {
                        if (reader.NodeType == XmlNodeType.XmlDeclaration)
                        {
                            writer.WriteStartDocument();
                        }
                        else if (reader.NodeType == XmlNodeType.Element)
                        {
                            writer.WriteStartElement(reader.Prefix, reader.LocalName, reader.NamespaceURI);

                            if (reader.HasAttributes)
                            {
                                while (reader.MoveToNextAttribute())
                                {
                                    // Attributes are written one by one here rather than with
                                    // WriteAttributes, because that would copy the design
                                    // attributes too.
                                    if (reader.NamespaceURI != "http://galvirix.com/sequence/2008/03/xsd/design"
                                            && reader.Value != "http://galvirix.com/sequence/2008/03/xsd/design")
                                        writer.WriteAttributeString(reader.LocalName, reader.NamespaceURI, reader.Value);
                                }

                                reader.MoveToContent();
                            }

                            if (reader.IsEmptyElement)
                            {
                                writer.WriteEndElement();
                            }
                        }
                        else if (reader.NodeType == XmlNodeType.EndElement)
                        {
                            writer.WriteEndElement();
                        }
                        else if (reader.HasValue)
                        {
                            writer.WriteValue(reader.Value);
                        }
                        else
                        {
                            writer.WriteRaw(reader.ReadOuterXml());
                        }
                    }
                }

                writeStream.Flush();
                writeStream.Position = 0;
                
                return XmlSchema.Read(writeStream, null);
            }
        }
        
        private void EnsureControlStyle()
        {
            if (this.controlStyle == null)
            {
                this.controlStyle = new PanelStyle(ViewState);

                // A style created after tracking has begun must start tracking itself, or its
                // changes would not be saved to ViewState.
                if (IsTrackingViewState)
                    ((IStateManager)this.controlStyle).TrackViewState();
            }
        }

        #region IXmlSchemaObjectIdGenerator Members

        /// <summary>
        /// The explicit members let the tree use this control as its generator while the real work
        /// stays in IdGenerator.
        /// </summary>
        string IXmlSchemaObjectIdGenerator.NewId()
        {
            return IdGenerator.NewId();
        }

        XmlAttribute IXmlSchemaObjectIdGenerator.NewIdAttribute()
        {
            return IdGenerator.NewIdAttribute();
        }

        #endregion
    }
}
