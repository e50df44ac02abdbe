/*
 * Abstract base for parsed ASP source nodes. Each node holds a text fragment, the document it was
 * attached to, and a designer. It implements IFormElement by dispatching on NodeType: attribute,
 * style and tag-name calls go through an AspElement cast, and inner content of controls goes
 * through the document's ChildNodes. AttachDocument dereferences the fragment, so a fragment must
 * be set first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace SelleZo.Sequence.Forms.Design.Asp
{
	abstract class AspNode : IFormElement
	{
		/// <summary>
		/// Source text of this node. When it is null, ToString yields an empty string and
		/// GetLineOffset yields 0.
		/// </summary>
		private AspTextFragment content;
		/// <summary>
		/// Set only by AttachDocument. Before that it is null, so GetLineOffset returns 0 and
		/// GetInnerContent returns null.
		/// </summary>
		private AspDocument document;
		/// <summary>
		/// Holds the designer id only for non-element nodes. Elements keep it in their __ds__id
		/// attribute instead.
		/// </summary>
		private string designerId;
		IFormElementDesigner designer;

		internal abstract AspNodeType NodeType { get; }

		internal AspNode(AspTextFragment content)
		{
			this.content = content;
		}

		internal AspTextFragment Content
		{
			get { return content; }
		}

		internal AspDocument Document
		{
			get { return document; }
		}

		public override string ToString()
		{
			if (content != null)
				return content.ToString();
			return String.Empty;
		}

		internal virtual void AttachFragment(AspTextFragment content)
		{
			if (content == null)
				throw new ArgumentNullException("content");

			this.content = content;
		}

		internal virtual void AttachDocument(AspDocument document)
		{
			if (document == null)
				throw new ArgumentNullException("document");

			this.document = document;
			// Registers the fragment once the node belongs to a document. Content must already be
			// non-null here.
			content.Register();
		}

		internal int GetLineOffset()
		{
			var doc = Document;
			if (doc != null && content != null)
				return doc.Loader.GetLineOffset(content.Start.Offset);
			return 0;
		}

		IFormDocument IFormElement.Document
		{
			get { return document; }
		}

		string IFormElement.DesignerId
		{
			get
			{
				// Elements keep the id as a markup attribute, so it stays in the source text
				// rather than in the field.
				if (NodeType == AspNodeType.Element)
					return ((IFormElement)this).GetAttribute("__ds__id");

				return designerId;
			}
			set
			{
				if (NodeType == AspNodeType.Element)
					((IFormElement)this).SetAttribute("__ds__id", value);
				else
					designerId = value;
			}
		}

		IFormElementDesigner IFormElement.Designer
		{
			get { return designer; }
		}

		string IFormElement.Content
		{
			get { return content.ToString(); }
		}

		string IFormElement.OuterContent
		{
			get
			{
				// A control returns only its own fragment. Other nodes concatenate, in order, the
				// fragments of the nodes that GetOuterNode returns for this node, and skip nodes
				// without content.
				if (NodeType == AspNodeType.Control)
					return ((IFormElement)this).Content;

				var sb = new StringBuilder();
				var nodes = Document.ChildNodes.GetOuterNode( this);
				foreach (AspNode child in nodes)
					if (child.Content != null)
						sb.Append(child.Content.ToString());

				return sb.ToString();
			}
		}

		IFormElement IFormElement.Parent
		{
			get { return Document.ChildNodes.GetParentNode(this); }
		}

		bool IFormElement.IsElement
		{
			get { return NodeType == AspNodeType.Element; }
		}

		bool IFormElement.IsScript
		{
			get { return NodeType == AspNodeType.Script; }
		}

		bool IFormElement.IsText
		{
			get { return NodeType == AspNodeType.Text; }
		}

		bool IFormElement.IsEndElement
		{
			get { return NodeType == AspNodeType.EndElement; }
		}

		bool IFormElement.IsControl
		{
			get { return NodeType == AspNodeType.Control; }
		}

		bool IFormElement.IsDirective
		{
			get { return NodeType == AspNodeType.Directive; }
		}

		bool IFormElement.IsDataBindingExpression
		{
			get { return NodeType == AspNodeType.DataBindingExpression; }
		}

		bool IFormElement.IsEmpty
		{
			get
			{
				AspElement element = this as AspElement;
				return (element != null) && element.IsEmpty;
			}
		}

		string IFormElement.TagName
		{
			get
			{
				if (this is AspElement)
					return ((AspElement)this).Name.ToString();

				return null;
			}
		}

		string IFormElement.GetInnerContent()
		{
			// A non-control yields an empty string, but a control without a document yields null.
			// Callers can tell these cases apart.
			if (NodeType != AspNodeType.Control)
				return String.Empty;

			var doc = Document;
			if (doc == null)
				return null;

			return doc.ChildNodes.GetControlInnerContent((AspControl)this);
		}

		void IFormElement.SetInnerContent(string content)
		{
			// Calls on non-controls or detached controls are ignored without error.
			if (NodeType != AspNodeType.Control)
				return;

			var doc = Document;
			if (doc == null)
				return;

			doc.ChildNodes.SetControlInnerContent((AspControl)this, content);
		}

		string IFormElement.GetAttribute(string name)
		{
			var element = this as AspElement;
			if (element != null)
				return element.Attributes[(AspName)name];

			return null;
		}

		void IFormElement.SetAttribute(string name, string value)
		{
			var element = this as AspElement;
			if (element != null)
				element.Attributes[(AspName)name] = value;
		}

		string IFormElement.GetStyleAttribute(string name)
		{
			var element = this as AspElement;
			if (element != null)
				return element.Attributes.GetStyleAttribute(name);

			return null;
		}

		void IFormElement.SetStyleAttribute(string name, string value)
		{
			var element = this as AspElement;
			if (NodeType == AspNodeType.Element)
				element.Attributes.SetStyleAttribute(name, value);
		}

		void IFormElement.SetDesigner(IFormElementDesigner designer)
		{
			this.designer = designer;
		}

		IEnumerable<int> IFormElement.GetDesignerRegionsFromHtml(string html, String designerRegionAttributeName)
		{
			var result = new List<int>();
			// Parses the given html with its own loader, independent of this node's document. For
			// example, elements whose region attribute is "3" and then "x" add only 3, in document
			// order, and duplicates are kept.
			var node = AspReader.Create(new AspLoader(html));
			while (node.Read())
			{
				if (node.NodeType == AspNodeType.Element)
				{
					var attr = node.Attributes[(AspName)designerRegionAttributeName];
					int id;
					if (!String.IsNullOrEmpty(attr) && Int32.TryParse(attr, out id))
					{
						result.Add(id);
					}

				}
			}
			return result;
		}

		IEnumerable<String> IFormElement.GetAttributeNames()
		{
			// Returns local names only, so any prefix on an attribute name is dropped.
			return (this as AspElement).Attributes.Select(attr => attr.Name.LocalName);
		}
	}
}
