/*
 * Represents a parsed page or fragment as the root of a node tree over one AspLoader, and exposes
 * it to a form designer through IFormDocument. The constructors only store state; Load parses the
 * child nodes, and the static Load overloads call it right after construction. Initialize hands in
 * the designer and must run before removal notifications can reach it; Destroy clears the nodes
 * and drops those links. Content replacement, element additions, moves and removals are delegated
 * to the child node collection.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Linq;
using System.Text.RegularExpressions;

namespace SelleZo.Sequence.Forms.Design.Asp {
    internal class AspDocument : AspNode, IFormDocument {
        string virtualPath;
        IDesignerHost designerHost;
        IFormDocumentDesigner designer;
        IFormDocumentDesignerInternal internalDesigner;
        AspNodeCollection childNodes;
        AspLoader loader;
        /// <summary>
        /// Documents made by CreateDocumentFragment are not root documents, so they report no
        /// Control or Register directives.
        /// </summary>
        bool isRootDocument;
        AspNode parentNode;
        object parentRegion;

        internal AspDocument(string virtualPath, string content, IDesignerHost designerHost)
            : this(virtualPath, new AspLoader(content), designerHost, true) {
        }

        internal AspDocument(string virtualPath, AspLoader loader, IDesignerHost designerHost, bool isRootDocument)
            : base(loader.Content) {
            this.virtualPath = virtualPath;
            this.loader = loader;
            this.designerHost = designerHost;
            this.isRootDocument = isRootDocument;
            this.childNodes = new AspNodeCollection(this);
        }

        internal override AspNodeType NodeType {
            get { return AspNodeType.Document; }
        }

        internal AspNodeCollection ChildNodes {
            get { return childNodes; }
        }

        internal AspLoader Loader {
            get { return loader; }
        }

        internal bool IsRootDocument {
            get { return isRootDocument; }
        }

        internal AspNode ParentNode {
            get { return parentNode; }
        }

        /// <summary>
        /// Strips __ds__id attributes from the tags in the returned text. Each match spans a whole
        /// tag, so one pass removes at most one such attribute per tag; the second pass removes a
        /// second one from the same tag.
        /// </summary>
        public override string ToString() {
            string text = base.ToString();

            if (!string.IsNullOrEmpty(text)) {
                text = Regex.Replace(text, "<([^>]*)(?: __ds__id)=(?:'[^']*'|\"[^\"]*\"|[^\\s>]+)([^>]*)>", "<$1$2>", RegexOptions.IgnoreCase);
                text = Regex.Replace(text, "<([^>]*)(?: __ds__id)=(?:'[^']*'|\"[^\"]*\"|[^\\s>]+)([^>]*)>", "<$1$2>", RegexOptions.IgnoreCase);
            }

            return text;
        }

        /// <summary>
        /// Forwards a removal to the designer. For a Control or Register directive, it also reports
        /// that this directive set changed.
        /// </summary>
        internal void OnChildNodeRemoved(AspNode node) {
            IFormElement element = node;
            if (element.Designer != null) {
                internalDesigner.OnFormElementRemoved(element);
            }

            if (node.NodeType == AspNodeType.Directive && internalDesigner != null) {
                AspDirective directive = (AspDirective)node;
                if (directive.Name == (AspName)"Control") {
                    internalDesigner.OnControlDirectiveChanged();
                } else if (directive.Name == (AspName)"Register") {
                    internalDesigner.OnRegisterDirectivesChanged();
                }
            }
        }

        internal static AspDocument Load(string virtualPath, string content, IDesignerHost designerHost) {
            return Load(virtualPath, content, designerHost, true);
        }

        static AspDocument Load(string virtualPath, string content, IDesignerHost designerHost, bool isRootDocument) {
            return Load(virtualPath, new AspLoader(content), designerHost, isRootDocument);
        }

        static AspDocument Load(string virtualPath, AspLoader loader, IDesignerHost designerHost, bool isRootDocument) {
            AspDocument document = new AspDocument(virtualPath, loader, designerHost, isRootDocument);
            document.Load();
            return document;
        }

        internal void Load() {
            childNodes.Load();
        }

        #region IFormDocument Members

        string IFormDocument.DocumentUrl {
            get { return virtualPath; }
        }

        string IFormDocument.Content {
            get { return Content.ToString(); }
            // Replaces the whole source: the nodes are cleared, the loader is reset to the new
            // text, and the text is parsed again.
            set {
                childNodes.Clear();
                loader.Reset(value);
                Load();
            }
        }

        bool IFormDocument.IsRootDocument {
            get { return isRootDocument; }
        }

        void IFormDocument.Load() {
            Load();
        }

        IEnumerable<IFormElement> IFormDocument.Elements {
            get { return childNodes.Cast<IFormElement>(); }
        }

        IFormElement IFormDocument.ControlDirective {
            get { return isRootDocument ? childNodes.ControlDirective : null; }
        }

        /// <summary>
        /// Returns null, not an empty sequence, for a non-root document.
        /// </summary>
        IEnumerable<IFormElement> IFormDocument.RegisterDirectives {
            get { return isRootDocument ? childNodes.RegisterDirectives.Cast<IFormElement>() : null; }
        }

        object IFormDocument.ParentRegion {
            get { return parentRegion; }
        }

        IFormElement IFormDocument.ParentElement {
            get { return parentNode; }
        }

        /// <summary>
        /// When the designer does not implement IFormDocumentDesignerInternal, the internal
        /// reference stays null and directive notifications are skipped.
        /// </summary>
        void IFormDocument.Initialize(IFormDocumentDesigner designer, object parentRegion, IFormElement parentElement) {
            this.designer = designer;
            this.internalDesigner = designer as IFormDocumentDesignerInternal;
            this.parentRegion = parentRegion;
            this.parentNode = (AspNode)parentElement;
        }

        /// <summary>
        /// Parses the content into a new non-root document with no path and its own loader, sharing
        /// this document's designer host.
        /// </summary>
        IFormDocument IFormDocument.CreateDocumentFragment(string content) {
            return Load(null, content, designerHost, false);
        }

        void IFormDocument.Destroy() {
            childNodes.Clear();
            parentRegion = null;
            parentNode = null;
            internalDesigner = null;
            designer = null;
        }

        IEnumerable<IFormElement> IFormDocument.GetElementContent(IFormElement element) {
            // A null result from the node collection becomes an empty sequence, as in the add and
            // move members below.
            IEnumerable<AspNode> content = childNodes.GetOuterNode((AspNode)element) ?? new AspNode[0];
            return content.Cast<IFormElement>();
        }

        IEnumerable<IFormElement> IFormDocument.AddFormElementContent(string content, IFormElement referenceElement, FormElementLocation location) {
            // The designer's location enum is cast to the node location enum by numeric value.
            IEnumerable<AspNode> nodes = childNodes.Add(content, (AspNode)referenceElement, (AspNodeLocation)location) ?? new AspNode[0];
            return nodes.Cast<IFormElement>();
        }

        IEnumerable<IFormElement> IFormDocument.MoveFormElementContent(IFormElement element, IFormDocument refernceDocument, IFormElement referenceElement, FormElementLocation location) {
            // The reference document must be an AspDocument, since it is cast directly.
            IEnumerable<AspNode> nodes = childNodes.MoveOuterNode((AspNode)element, (AspDocument)refernceDocument, (AspNode)referenceElement, (AspNodeLocation)location) ?? new AspNode[0];
            return nodes.Cast<IFormElement>();
        }

        void IFormDocument.RemoveFormElementContent(IFormElement element) {
            childNodes.RemoveOuterNode((AspNode)element);
        }

        #endregion
    }
}
