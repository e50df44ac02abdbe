/*
 * Keeps the flat, ordered list of parsed nodes for one ASP.NET page or control document in step
 * with the document's text, which the loader holds. Each node's Content is a fragment of that
 * text, so every insert, move and removal edits the loader text and the linked list together. Load
 * parses the text into the list. Add inserts a new snippet at a computed text offset, parses only
 * that snippet and links the resulting nodes after a computed anchor. MoveOuterNode and
 * RemoveOuterNode act on an element's outer range, found by matching its end tag, and whitespace
 * helpers keep edited nodes on their own lines. For a root document, directives read inside a node
 * are recorded under that node so they can be reported when it is removed.
 */
namespace SelleZo.Sequence.Forms.Design.Asp
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.IO;
	using System.Text;
	using System.Web;

	/// <summary>
	/// Exposes the list through ICollection and IEnumerable in document order; all edits go through
	/// the internal methods so the text and the list stay aligned.
	/// </summary>
	internal class AspNodeCollection : ICollection, IEnumerable<AspNode>
	{
		/// <summary>
		/// An inclusive range of consecutive linked nodes, first through last, inside the list of
		/// coll; first and last may be the same node.
		/// </summary>
		private class LinkedListFragment
		{
			private AspNodeCollection coll;
			private LinkedListNode<AspNode> first;
			private LinkedListNode<AspNode> last;

			/// <summary>
			/// Both ends must be non-null; the range is assumed to run forward from first to last
			/// in coll's list.
			/// </summary>
			internal LinkedListFragment(AspNodeCollection coll, LinkedListNode<AspNode> first, LinkedListNode<AspNode> last)
			{
				if (first == null) throw new ArgumentNullException("first");
				if (last == null) throw new ArgumentNullException("last");

				this.coll = coll;
				this.first = first;
				this.last = last;
			}

			/// <summary>
			/// Keeps the start of an existing range and gives it a new end.
			/// </summary>
			internal LinkedListFragment(LinkedListFragment first, LinkedListNode<AspNode> last)
			{
				if (first == null) throw new ArgumentNullException("first");
				if (last == null) throw new ArgumentNullException("last");

				coll = first.coll;
				this.first = first.first;
				this.last = last;
			}

			/// <summary>
			/// Gives an existing range a new start; RemoveOuterNode uses this to stretch a removal
			/// back over the line break and indentation in front of an element.
			/// </summary>
			internal LinkedListFragment(LinkedListNode<AspNode> first, LinkedListFragment last)
			{
				if (first == null) throw new ArgumentNullException("first");
				if (last == null) throw new ArgumentNullException("last");

				coll = last.coll;
				this.first = first;
				this.last = last.last;
			}

			#region Properties

			internal LinkedListNode<AspNode> First
			{
				get
				{
					return first;
				}
			}

			internal LinkedListNode<AspNode> Last
			{
				get
				{
					return last;
				}
			}

			#endregion

			/// <summary>
			/// True only when the range starts with a start tag and coll's own end-tag search for
			/// that tag ends exactly at last, so the range is one whole element.
			/// </summary>
			internal bool IsElement()
			{
				return first.Value.NodeType == AspNodeType.Element && ReferenceEquals(coll.GetOuterNode(first).last, last);
			}

			/// <summary>
			/// A cheaper test that does not scan the list: a single start-tag node, or a start tag
			/// followed at the end by any end tag, without checking that the names match.
			/// </summary>
			internal bool UnchekedIsElement()
			{
				return first.Value.NodeType == AspNodeType.Element &&
					(ReferenceEquals(first, last) || last.Value.NodeType == AspNodeType.EndElement);
			}

			/// <summary>
			/// Returns the nodes strictly between the start tag and the end tag. Returns null when
			/// the range is not a start tag and end tag pair, or when the end tag directly follows
			/// the start tag, as in &lt;asp:label&gt;&lt;/asp:label&gt;.
			/// </summary>
			internal LinkedListFragment UnchekedChildNodes()
			{
				if (first.Value.NodeType == AspNodeType.Element && last.Value.NodeType == AspNodeType.EndElement
					&& !ReferenceEquals(first.Next, last))
				{
					return new LinkedListFragment(coll, first.Next, last.Previous);
				}
				return null;
			}

			/// <summary>
			/// Works on the raw text of the whole range, markup included.
			/// </summary>
			internal bool IsHtmlEmpty()
			{
				string content = ToString();
				try
				{
					// Entities are decoded first so that content like "&nbsp;" counts as empty.
					// Text that cannot be decoded is treated as non-empty.
					return HttpUtility.HtmlDecode(content).Trim().Length == 0;
				}
				catch { }
				return false;
			}

			/// <summary>
			/// Removes every node in the range from the list and its text from the loader. A
			/// multi-node range is removed from last backwards; the loop ends once first has been
			/// unlinked, because a removed LinkedListNode reports a null List.
			/// </summary>
			internal void Clear()
			{
				if (ReferenceEquals(first, last))
				{
					coll.RemoveNodeCore(first);
				}
				else
				{
					while (first.List != null)
					{
						LinkedListNode<AspNode> prevNode = last.Previous;
						coll.RemoveNodeCore(last);
						last = prevNode;
					}
				}
				return;
			}

			/// <summary>
			/// Compares with the default equality comparer from first onward and stops when the
			/// walk arrives at last, so last itself is never compared; for an element range that is
			/// its end tag.
			/// </summary>
			internal bool Contains(AspNode node)
			{
				LinkedListNode<AspNode> curNode = first;
				EqualityComparer<AspNode> comparer = EqualityComparer<AspNode>.Default;
				do
				{
					if (comparer.Equals(curNode.Value, node))
					{
						return true;
					}
					curNode = curNode.Next;
				}
				while (!ReferenceEquals(curNode, last));
				return false;
			}

			/// <summary>
			/// Lists first through last inclusive. The loop stops at last.Next, which is null when
			/// last ends the list.
			/// </summary>
			internal IList<LinkedListNode<AspNode>> ToLinkedNodeList()
			{
				List<LinkedListNode<AspNode>> nodes = new List<LinkedListNode<AspNode>>();
				if (ReferenceEquals(first, last))
				{
					nodes.Add(first);
				}
				else
				{
					LinkedListNode<AspNode> cur = first;
					do
					{
						nodes.Add(cur);
						cur = cur.Next;
					}
					while (!ReferenceEquals(cur, last.Next));
				}
				return nodes;
			}

			/// <summary>
			/// Same walk as ToLinkedNodeList, but collects the node values.
			/// </summary>
			internal IList<AspNode> ToNodeList()
			{
				List<AspNode> nodes = new List<AspNode>();
				if (ReferenceEquals(first, last))
				{
					nodes.Add(first.Value);
				}
				else
				{
					LinkedListNode<AspNode> cur = first;
					do
					{
						nodes.Add(cur.Value);
						cur = cur.Next;
					}
					while (!ReferenceEquals(cur, last.Next));
				}
				return nodes;
			}

			/// <summary>
			/// Fragment offsets are inclusive, hence the + 1: a range from offset 10 to offset 19
			/// reads 10 characters.
			/// </summary>
			public override string ToString()
			{
				return coll.loader.GetText(first.Value.Content.Start.Offset,
					last.Value.Content.End.Offset - first.Value.Content.Start.Offset + 1);
			}
		}

		/// <summary>
		/// Holds the nodes in document order; every node's text is a fragment of the loader's text.
		/// </summary>
		private LinkedList<AspNode> nodes;
		private AspDocument document;
		/// <summary>
		/// Owns the document text; every offset used in this class is an offset into this text.
		/// </summary>
		private AspLoader loader;
		/// <summary>
		/// Maps an owning node (a script or server control that contains directives, or a directive
		/// itself) to the directives read with it. It is null for documents that are not the root.
		/// </summary>
		private Dictionary<AspNode, IList<AspDirective>> directivesMap;

		internal AspNodeCollection(AspDocument document)
		{
			nodes = new LinkedList<AspNode>();
			this.document = document;
			this.loader = document.Loader;
			this.directivesMap = document.IsRootDocument ? new Dictionary<AspNode, IList<AspDirective>>() : null;
		}

		#region Properties

		/// <summary>
		/// Returns the first directive named "Control" found while walking the map. Dictionary
		/// order decides which one if there are several. Returns null for documents that are not
		/// the root.
		/// </summary>
		internal AspDirective ControlDirective
		{
			get
			{
				if (directivesMap != null)
				{
					foreach (IList<AspDirective> directiveList in directivesMap.Values)
					{
						foreach (AspDirective directive in directiveList)
						{
							if (directive.Name == "Control")
							{
								return directive;
							}
						}
					}
				}
				return null;
			}
		}

		/// <summary>
		/// Returns null for documents that are not the root; otherwise returns a new list, possibly
		/// empty, of every directive named "Register".
		/// </summary>
		internal IList<AspDirective> RegisterDirectives
		{
			get
			{
				if (directivesMap != null)
				{
					IList<AspDirective> list = new List<AspDirective>();
					foreach (IList<AspDirective> directiveList in directivesMap.Values)
					{
						foreach (AspDirective directive in directiveList)
						{
							if (directive.Name == "Register")
							{
								list.Add(directive);
							}
						}
					}
					return list;
				}
				return null;
			}
		}

		internal int Count
		{
			get
			{
				return nodes.Count;
			}
		}

		#endregion

		/// <summary>
		/// Appends every node the reader finds to the end of the list and attaches it to this
		/// document.
		/// </summary>
		internal void Load()
		{
			ReadContent(null, null, true);
		}

		/// <summary>
		/// Each node is removed through RemoveNodeCore, so its text leaves the loader too and the
		/// document is told about it. Any map entries left over are then dropped.
		/// </summary>
		internal void Clear()
		{
			while (nodes.Count > 0)
			{
				RemoveNodeCore(nodes.First);
			}
			if (directivesMap != null)
			{
				directivesMap.Clear();
			}
		}

		#region Add Nodes

		/// <summary>
		/// Returns the nodes parsed from the inserted text, in order; the newline nodes added
		/// around them are not included. Null or empty content changes nothing and yields an empty
		/// array.
		/// </summary>
		internal IEnumerable<AspNode> Add(string content, AspNode referenceNode, AspNodeLocation location)
		{
			if (string.IsNullOrEmpty(content))
			{
				return new AspNode[0];
			}
			LinkedListNode<AspNode> addAfterLinkedNode;
			int position;
			// A null anchor means the new nodes go at the front of the list; position is the text
			// offset where the content is inserted.
			addAfterLinkedNode = GetLinkedNodeForAdd(referenceNode, location, out position);

			// An element whose children are only whitespace or HTML-encoded blanks, such as
			// "&nbsp;", has those children removed. The new content is then placed right after the
			// start tag, so no stray whitespace stays inside.
			if (location == AspNodeLocation.FirstChild || location == AspNodeLocation.LastChild)
			{
				// Check empty element e.g. <asp:label></asp:label>
				LinkedListFragment fragment = GetOuterNode(this.nodes.Find(referenceNode));
				// The reference is known to be in the list here, because GetLinkedNodeForAdd
				// throws otherwise.
				LinkedListFragment fragment2 = fragment.UnchekedChildNodes();
				if (fragment2 != null && fragment2.IsHtmlEmpty())
				{
					fragment2.Clear();
					addAfterLinkedNode = fragment.First;
					// Inserting right after the start tag: a start tag that ends at offset 40 puts
					// the new text at offset 41.
					position = fragment.First.Value.Content.End.Offset + 1;
				}
			}

			// Markup is re-indented to the nesting depth of its new place.
			content = FormatContent(content, referenceNode, addAfterLinkedNode, location);

			// The loader returns the fragment that now covers the inserted text.
			AspTextFragment fragmentForAdd = loader.Insert(position, content);
			// This local list hides the field of the same name; the field is reached as this.nodes
			// below.
			List<AspNode> nodes = new List<AspNode>();
			List<LinkedListNode<AspNode>> addedLinkedNodes = new List<LinkedListNode<AspNode>>();

			// Only the new fragment is parsed, and the nodes are only collected here, so they can
			// be linked at the anchor rather than at the end of the list.
			ReadContent(fragmentForAdd, nodes, false);

			foreach (AspNode node in nodes)
			{
				if (addAfterLinkedNode != null)
				{
					// Each node becomes the anchor for the next, which keeps the parsed order.
					addAfterLinkedNode = this.nodes.AddAfter(addAfterLinkedNode, node);
				}
				else
				{
					addAfterLinkedNode = this.nodes.AddFirst(node);
				}

				OnAdded(node);

				addedLinkedNodes.Add(addAfterLinkedNode);
			}

			if (nodes.Count > 0)
			{
				LinkedListNode<AspNode> first = addedLinkedNodes[0];
				// If the text before the new nodes does not end in a line break after trailing
				// whitespace, a line break is inserted as its own text node. This also happens
				// when nothing precedes them, because HasNewLineAtEnd returns false for null.
				if (!HasNewLineAtEnd(first.Previous))
				{
					AspTextFragment whiteSpaceFragment = loader.Insert(first.Value.Content.Start.Offset, Environment.NewLine);
					AspTextNode whiteSpaceNode = new AspTextNode(AspNodeType.Text, whiteSpaceFragment);
					this.nodes.AddBefore(first, whiteSpaceNode);
					OnAdded(whiteSpaceNode);
				}

				LinkedListNode<AspNode> last = addedLinkedNodes[addedLinkedNodes.Count - 1];
				// A line break is added after the new nodes only when something follows them and
				// that text does not begin with a line break.
				if (last.Next != null && !HasNewLineAtStart(last.Next))
				{
					AspTextFragment whiteSpaceFragment = loader.Insert(last.Value.Content.End.Offset + 1, Environment.NewLine);
					AspTextNode whiteSpaceNode = new AspTextNode(AspNodeType.Text, whiteSpaceFragment);
					this.nodes.AddAfter(last, whiteSpaceNode);
					OnAdded(whiteSpaceNode);
				}
			}

			return nodes;
		}

		// For Move

		private void FormatFragment(IList<LinkedListNode<AspNode>> linkedNodes)
		{
			// Puts moved nodes on their own lines in this collection, following the same rules
			// that Add applies to new nodes.
			if (linkedNodes.Count > 0)
			{
				LinkedListNode<AspNode> first = linkedNodes[0];
				if (!HasNewLineAtEnd(first.Previous))
				{
					AspTextFragment whiteSpaceFragment = loader.Insert(first.Value.Content.Start.Offset, Environment.NewLine);
					AspTextNode whiteSpaceNode = new AspTextNode(AspNodeType.Text, whiteSpaceFragment);
					this.nodes.AddBefore(first, whiteSpaceNode);
					OnAdded(whiteSpaceNode);
				}

				LinkedListNode<AspNode> last = linkedNodes[linkedNodes.Count - 1];
				if (last.Next != null && !HasNewLineAtStart(last.Next))
				{
					AspTextFragment whiteSpaceFragment = loader.Insert(last.Value.Content.End.Offset + 1, Environment.NewLine);
					AspTextNode whiteSpaceNode = new AspTextNode(AspNodeType.Text, whiteSpaceFragment);
					this.nodes.AddAfter(last, whiteSpaceNode);
					OnAdded(whiteSpaceNode);
				}
			}
		}

		#endregion

		#region OuterNode

		/// <summary>
		/// The values of the node's outer range: the node itself, or a start tag through its
		/// matching end tag. A node that is not in this list also raises ArgumentNullException.
		/// </summary>
		internal ICollection<AspNode> GetOuterNode(AspNode node)
		{
			if (node == null)
				throw new ArgumentNullException("node");

			LinkedListNode<AspNode> linkedNode = nodes.Find(node);
			if (linkedNode == null)
				throw new ArgumentNullException("node");

			return GetOuterNode(linkedNode).ToNodeList();
		}

		/// <summary>
		/// Moves the node's outer range to a place in referencedDocument, which may be this
		/// document. A reference node is required except for First and Last, and FirstChild and
		/// LastChild require it to be an Element. Returns the moved nodes, or only the node when
		/// nothing had to move.
		/// </summary>
		internal IEnumerable<AspNode> MoveOuterNode(AspNode node,
			AspDocument referencedDocument, AspNode referenceNode, AspNodeLocation location)
		{
			if (node == null)
				throw new ArgumentNullException("node");

			LinkedListNode<AspNode> linkedNode = nodes.Find(node);
			if (linkedNode == null)
				throw new ArgumentNullException("node");

			if (referencedDocument == null)
				throw new ArgumentNullException("referencedDocument");

			if (referenceNode == null
				&& location != AspNodeLocation.First && location != AspNodeLocation.Last)
				throw new ArgumentNullException("referenceNode");

			if (location == AspNodeLocation.FirstChild || location == AspNodeLocation.LastChild)
			{
				if (referenceNode.NodeType != AspNodeType.Element)
				{
					throw new ArgumentNullException("referenceNode");
				}
			}

			AspNodeCollection referencedNodes = referencedDocument.ChildNodes;
			List<AspNode> result = new List<AspNode>();
			List<LinkedListNode<AspNode>> addedLinkedNodes = new List<LinkedListNode<AspNode>>();

			// Moving a node relative to itself leaves everything unchanged.
			if (ReferenceEquals(node, referenceNode))
			{
				result.Add(linkedNode.Value);
				return result;
			}

			IList<LinkedListNode<AspNode>> linkedNodes = GetOuterNode(linkedNode).ToLinkedNodeList();

			LinkedListNode<AspNode> remainingLineLinkedNode;
			// When the range stands on its own line, the line break and indentation in front of it
			// are isolated into one text node.
			if (linkedNodes.Count > 0 && SplitAndGetRemainingLine(linkedNodes[0], linkedNodes[linkedNodes.Count - 1],
				out remainingLineLinkedNode))
			{
				string remainingLine = remainingLineLinkedNode.Value.Content.ToString();
				// If that text is only a line break ("\n" or "\r\n"), the whole node is removed.
				if (remainingLine.Length == 1 && remainingLine[0] == '\n'
					|| remainingLine.Length == 2 && remainingLine == "\r\n")
				{
					RemoveNodeCore(remainingLineLinkedNode);
				}
				else
				{
					LinkedListNode<AspNode> remainingLinkedNode1;
					LinkedListNode<AspNode> remainingLinkedNode2;
					// Otherwise the text is split just after its first '\n' and the line-break
					// part is removed. For "\r\n\t", "\r\n" is removed and "\t" stays.
					SplitTextNode(remainingLineLinkedNode, remainingLine.IndexOf('\n') + 1,
						out remainingLinkedNode1, out remainingLinkedNode2);
					RemoveNodeCore(remainingLinkedNode1);
				}
			}

			int position;
			// The target is computed after the cleanup above, so the offset reflects the text as
			// it stands at that point.
			LinkedListNode<AspNode> addAfterLinkedNode = referencedNodes.GetLinkedNodeForAdd(referenceNode,
				location, out position);

			if ((location == AspNodeLocation.FirstChild || location == AspNodeLocation.LastChild))
			{
				// Check empty element e.g. <asp:label></asp:label>
				LinkedListFragment fragment = referencedNodes.GetOuterNode(referencedNodes.nodes.Find(referenceNode));
				LinkedListFragment fragment2 = fragment.UnchekedChildNodes();
				if (fragment2 != null && fragment2.IsHtmlEmpty())
				{
					fragment2.Clear();
					addAfterLinkedNode = fragment.First;
					position = fragment.First.Value.Content.End.Offset + 1;
				}
			}

			// If the computed anchor is the moved node itself, the nodes already sit in the target
			// place.
			if (ReferenceEquals(addAfterLinkedNode, linkedNode))
			{
				result.Add(linkedNode.Value);
				return result;
			}

			foreach (LinkedListNode<AspNode> child in linkedNodes)
			{
				// A LinkedListNode can belong to only one list, so it must be unlinked before it
				// is added to the target list.
				nodes.Remove(child);
				// Each piece of text is moved to the running position, which then advances past
				// it. Text landing at offsets 100 to 119 makes the next piece start at 120.
				AspTextFragment newFragment = AspLoader.Move(child.Value.Content, loader, referencedNodes.loader, position);
				position = newFragment.End.Offset + 1;

				// Only a move across documents re-attaches the node's fragment and owning
				// document; within one document the node keeps both.
				if (!ReferenceEquals(referencedDocument, document))
				{
					child.Value.AttachFragment(newFragment);
					child.Value.AttachDocument(referencedDocument);
				}

				if (addAfterLinkedNode != null)
				{
					referencedNodes.nodes.AddAfter(addAfterLinkedNode, child);
				}
				else
				{
					referencedNodes.nodes.AddFirst(child);
				}
				addAfterLinkedNode = child;
				addedLinkedNodes.Add(child);
				result.Add(child.Value);
			}

			// The target collection adds line breaks around the moved block when they are needed.
			referencedNodes.FormatFragment(addedLinkedNodes);

			return result;
		}

		/// <summary>
		/// Returns false when the node is not in this list. Otherwise removes its outer range, plus
		/// the line break and indentation before it when the range stands on its own line.
		/// </summary>
		internal bool RemoveOuterNode(AspNode node)
		{
			LinkedListNode<AspNode> linkedNode = nodes.Find(node);
			if (linkedNode == null)
			{
				return false;
			}

			LinkedListFragment fragment = GetOuterNode(linkedNode);

			LinkedListNode<AspNode> remainingLineLinkedNode;
			if (SplitAndGetRemainingLine(fragment.First, fragment.Last, out remainingLineLinkedNode))
			{
				fragment = new LinkedListFragment(remainingLineLinkedNode, fragment);
			}

			fragment.Clear();

			// A document left with only whitespace text is emptied entirely.
			ClearDocumentIfEmpty();

			return true;
		}

		/// <summary>
		/// A list that is empty, or that holds only whitespace-only text nodes, counts as empty;
		/// Clear then also removes that whitespace text and the directive map entries.
		/// </summary>
		private void ClearDocumentIfEmpty()
		{
			bool isEmpty = true;
			foreach (AspNode node in nodes)
			{
				if (node.NodeType != AspNodeType.Text)
				{
					isEmpty = false;
					break;
				}
				else if (!IsWhiteSpaceNode(node))
				{
					isEmpty = false;
					break;
				}
			}
			if (isEmpty)
			{
				Clear();
			}
		}

		#endregion

		#region Inner content of Control

		/// <summary>
		/// Replaces the text between a control's start and end tags. A null control, or one that is
		/// not in this list, raises ArgumentNullException.
		/// </summary>
		internal void SetControlInnerContent(AspControl node, String innerContent)
		{
			LinkedListNode<AspNode> linkedNode = null;
			if (node != null)
			{
				linkedNode = nodes.Find(node);
			}

			if (linkedNode == null)
			{
				throw new ArgumentNullException("node");
			}

			String content = node.Content.ToString();
			// The control's own text is parsed with a separate loader only to find its first node
			// (the start tag) and its last node (the end tag). Offsets from this reader are
			// relative to the control's text.
			AspReader reader = AspReader.Create(new AspLoader(content.ToString()));
			List<AspNode> list = new List<AspNode>();
			while (reader.Read())
			{
				if (reader.NodeType != AspNodeType.None)
				{
					list.Add(new AspTextNode(reader.NodeType, reader.Fragment));
				}
			}

			// With one node or fewer, for example a self-closed control, there is no inner text to
			// replace.
			if (list.Count <= 1)
			{
				return;
			}
			String expectedContent = list[0].Content.ToString() + innerContent + list[list.Count - 1].Content.ToString();
			if (String.Equals(content, expectedContent))
			{
				return;
			}
			// Converts to document offsets. For a control at offset 50 with text "<a:b>xy</a:b>",
			// the start tag ends at 4 and the end tag starts at 7, so start is 55 and length is 2,
			// which covers "xy".
			int start = node.Content.Start.Offset + list[0].Content.End.Offset + 1;
			int length = list[list.Count - 1].Content.Start.Offset - list[0].Content.End.Offset - 1;
			this.loader.Remove(start, length);
			this.loader.Insert(start, innerContent);
			// The control's old directives are dropped first. AddDirectives uses Dictionary.Add,
			// which would throw if the key were still present.
			if (directivesMap != null)
			{
				directivesMap.Remove(node);
			}

			// The control is read again from the main loader to collect the directives in its new
			// inner content.
			reader = AspReader.Create(this.loader, node.Content);
			reader.Read(); // Skip first element
			IList<AspDirective> directives;
			reader.ReadOuterContent(out directives);

			if (directives != null)
			{
				AddDirectives(node, directives);
			}
		}

		/// <summary>
		/// Concatenates every node read from the control's text except the first and the last (its
		/// tags). With fewer than three nodes the result is an empty string.
		/// </summary>
		internal string GetControlInnerContent(AspControl node)
		{
			AspReader reader = AspReader.Create(this.loader, node.Content);
			List<AspNode> list = new List<AspNode>();
			while (reader.Read())
			{
				if (reader.NodeType != AspNodeType.None)
				{
					list.Add(new AspTextNode(reader.NodeType, reader.Fragment));
				}
			}
			StringBuilder content = new StringBuilder();
			if (list.Count > 2)
			{
				for (int i = 1; i < list.Count - 1; i++)
				{
					content.Append(list[i].Content.ToString());
				}
			}
			return content.ToString();
		}

		#endregion

		#region Metrics

		/// <summary>
		/// Searches the list of the node's own document, which need not be this collection. Walks
		/// backwards to the nearest non-empty Element whose outer range contains the node. Returns
		/// null when the node is null, is not in that list, or has no such element.
		/// </summary>
		internal AspNode GetParentNode(AspNode node)
		{
			if (node == null)
			{
				return null;
			}
			AspNodeCollection referencedNodes = node.Document.ChildNodes;
			LinkedListNode<AspNode> linkedNode = referencedNodes.nodes.Find(node);
			if (linkedNode != null)
			{
				for (LinkedListNode<AspNode> curLinkedNode = linkedNode.Previous;
					curLinkedNode != null; curLinkedNode = curLinkedNode.Previous)
				{
					if (curLinkedNode.Value.NodeType == AspNodeType.Element)
					{
						var element = (AspElement)curLinkedNode.Value;
						if (!element.IsEmpty && referencedNodes.GetOuterNode(curLinkedNode).Contains(node))
						{
							return curLinkedNode.Value;
						}
					}
				}
			}
			return null;
		}

		internal int GetIndentLevel(AspNode node)
		{
			int level = 0;
			if (node != null)
			{
				if (node.Document.ParentNode != null)
				{
					level += GetIndentLevel(node.Document.ParentNode);
				}

				int prevLineNumber = 0;
				AspNode prevNode = null;
				while (true)
				{
					prevNode = node;
					node = GetParentNode(node);
					if (node == null)
					{
						break;
					}
					int lineNumber = node.GetLineOffset();
					if (lineNumber > 0)
					{
						if (prevLineNumber != lineNumber)
						{
							level++;
							prevLineNumber = lineNumber;
						}
					}
				}

				// prevNode is now the outermost ancestor, or the node itself. Being inside a
				// nested document adds one more level.
				if (prevNode.Document.ParentNode != null)
				{
					level++;
				}
			}
			return level;
		}

		#endregion

		#region Directives

		/// <summary>
		/// Attaches each directive to this document. For a root document the list is also stored
		/// under owner, and Dictionary.Add throws if owner already has an entry.
		/// </summary>
		private void AddDirectives(AspNode owner, IList<AspDirective> directives)
		{
			if (directives != null)
			{
				foreach (AspDirective directive in directives)
				{
					OnAdded(directive);
				}
				if (directivesMap != null)
				{
					directivesMap.Add(owner, directives);
				}
			}
		}

		#endregion

		#region Inner

		/// <summary>
		/// Load passes no fragment and appends each node to the list; Add passes the just-inserted
		/// fragment and only collects the nodes. Null results from ReadNode are skipped.
		/// </summary>
		private void ReadContent(AspTextFragment fragment, IList<AspNode> addedNodes, bool addToNodes)
		{
			AspReader reader = AspReader.Create(loader, fragment);
			while (reader.Read())
			{
				AspNode node = ReadNode(reader);
				if (node != null)
				{
					if (addedNodes != null)
					{
						addedNodes.Add(node);
					}
					if (addToNodes)
					{
						nodes.AddLast(node);
						OnAdded(node);
					}
				}
			}
		}

		/// <summary>
		/// Returns the list node to link after, or null for the front of the list, and sets
		/// position to the matching text offset. Any location except First and Last needs a
		/// reference node that is in this list, or ArgumentNullException is raised.
		/// </summary>
		private LinkedListNode<AspNode> GetLinkedNodeForAdd(AspNode referenceNode, AspNodeLocation location,
			out int position)
		{
			position = 0;
			if (location == AspNodeLocation.First)
			{
				position = 0;
				return null;
			}
			else if (location == AspNodeLocation.Last)
			{
				LinkedListNode<AspNode> linkedNode = nodes.Last;
				// For an empty list the insert goes just past the end of the text.
				position = loader.Content.End.Offset + 1;
				if (linkedNode != null)
				{
					// Walks back over trailing whitespace-only text nodes so that new content goes
					// right after the last node with content, ahead of that whitespace.
					while (linkedNode.Value.NodeType == AspNodeType.Text)
					{
						if (!IsWhiteSpaceNode(linkedNode.Value))
						{
							break;
						}
						linkedNode = linkedNode.Previous;
						if (linkedNode == null)
						{
							break;
						}
					}
					if (linkedNode != null)
					{
						position = linkedNode.Value.Content.End.Offset + 1;
					}
				}
				return linkedNode;
			}

			LinkedListNode<AspNode> linkedNode2 = null;
			if (referenceNode != null)
			{
				linkedNode2 = nodes.Find(referenceNode);
			}

			if (linkedNode2 == null)
			{
				throw new ArgumentNullException("referenceNode");
			}

			LinkedListNode<AspNode> addAfterLinkedNode = null;

			if (location == AspNodeLocation.Before)
			{
				addAfterLinkedNode = linkedNode2.Previous;

				position = linkedNode2.Value.Content.Start.Offset;

				// Walks back over whitespace text before the reference so the insert goes in front
				// of it. In "<p/>\r\n\t<x/>", inserting before <x/> anchors on <p/> and inserts
				// right after it.
				LinkedListNode<AspNode> lastLinkedNode = addAfterLinkedNode;
				if (lastLinkedNode != null)
				{
					while (IsWhiteSpaceNode(lastLinkedNode.Value))
					{
						lastLinkedNode = lastLinkedNode.Previous;
						if (lastLinkedNode == null)
						{
							break;
						}
						addAfterLinkedNode = lastLinkedNode;
						position = lastLinkedNode.Value.Content.End.Offset + 1;
					}
				}
			}
			else if (location == AspNodeLocation.FirstChild)
			{
				addAfterLinkedNode = linkedNode2;

				position = linkedNode2.Value.Content.End.Offset + 1;

				// Walks forward over whitespace text after the start tag so the insert goes after
				// that leading whitespace, ahead of any other first child.
				LinkedListNode<AspNode> lastLinkedNode = addAfterLinkedNode.Next;
				if (lastLinkedNode != null)
				{
					while (IsWhiteSpaceNode(lastLinkedNode.Value))
					{
						addAfterLinkedNode = lastLinkedNode;
						position = lastLinkedNode.Value.Content.End.Offset + 1;
						lastLinkedNode = lastLinkedNode.Next;
						if (lastLinkedNode == null)
						{
							break;
						}
					}
				}
			}
			else
			{
				LinkedListFragment fragment = GetOuterNode(linkedNode2);

				if (location == AspNodeLocation.After)
				{
					addAfterLinkedNode = fragment.Last;
					position = fragment.Last.Value.Content.End.Offset + 1;
				}
				else
				{
					// Any location that reaches this branch other than After is handled as
					// LastChild. It needs a multi-node range with an end tag, and a single-node
					// range raises InvalidOperationException.
					if (ReferenceEquals(fragment.First, fragment.Last))
					{
						throw new InvalidOperationException("Invalid Last Child");
					}

					// With no children the insert goes right after the start tag; otherwise it
					// goes after the last child, just before the end tag.
					LinkedListFragment frag = fragment.UnchekedChildNodes();
					if (frag == null)
					{
						addAfterLinkedNode = fragment.First;
						position = fragment.First.Value.Content.End.Offset + 1;
					}
					else
					{
						addAfterLinkedNode = frag.Last;
						position = addAfterLinkedNode.Value.Content.End.Offset + 1;
					}
				}
			}

			return addAfterLinkedNode;
		}

		/// <summary>
		/// Every node that enters the list, including whitespace nodes and directives, is attached
		/// to this document.
		/// </summary>
		private void OnAdded(AspNode node)
		{
			if (node == null)
				throw new ArgumentNullException("item");

			node.AttachDocument(document);
		}

		/// <summary>
		/// The document is told about the removal before the text is cut. For a non-directive owner
		/// in the map, each of its directives is reported too, and the map entry is dropped in
		/// every case.
		/// </summary>
		private void RemoveNodeCore(LinkedListNode<AspNode> linkedNode)
		{
			AspNode node = linkedNode.Value;
			document.OnChildNodeRemoved(node);
			if (directivesMap != null && node.NodeType != AspNodeType.Directive && directivesMap.ContainsKey(node))
			{
				foreach (AspDirective directive in directivesMap[node])
				{
					document.OnChildNodeRemoved(directive);
				}
				directivesMap.Remove(node);
			}
			else if (directivesMap != null)
			{
				directivesMap.Remove(node);
			}
			// The text goes first, then the list link, so the node's fragment is still valid while
			// its text is removed.
			loader.Remove(node.Content);
			nodes.Remove(linkedNode);
		}

		/// <summary>
		/// Turns the reader's current item into a node, or null for AspNodeType.None.
		/// </summary>
		private AspNode ReadNode(AspReader reader)
		{
			AspNode node = null;
			switch (reader.NodeType)
			{
				case AspNodeType.Element:
					// A <script> element, or a prefixed element with runat="server"
					// (case-insensitive), is read whole as one node. Its inner markup therefore
					// never becomes separate list nodes, and directives found inside are recorded
					// under it.
					if (reader.Name == (AspName)"script"
						|| (!String.IsNullOrEmpty(reader.Name.Prefix)
							&& String.Compare(reader.Attributes["runat"], "server", StringComparison.OrdinalIgnoreCase) == 0))
					{
						IList<AspDirective> directives;
						AspTextFragment outerContent = reader.ReadOuterContent(out directives);
						if (reader.Name == (AspName)"script")
						{
							node = new AspTextNode(AspNodeType.Script, outerContent);
						}
						else
						{
							node = new AspControl(reader.Name, reader.Attributes, outerContent, reader.IsEmptyElement);
						}

						if (directives != null)
						{
							AddDirectives(node, directives);
						}
					}
					else
					{
						// Any other element becomes a node for its start tag only; its children
						// and end tag follow as separate nodes.
						node = new AspElement(reader.Name, reader.Attributes, reader.Fragment, reader.IsEmptyElement);
					}
					break;
				case AspNodeType.EndElement:
					node = new AspEndElement(reader.Name, reader.Fragment);
					break;
				case AspNodeType.Directive:
					node = new AspDirective(reader.Name, reader.Attributes, reader.Fragment);
					// A directive is recorded as its own owner.
					AddDirectives(node, new List<AspDirective>(new AspDirective[] { (AspDirective)node }));
					break;
				case AspNodeType.None:
					break;
				default:
					node = new AspTextNode(reader.NodeType, reader.Fragment);
					break;
			}

			return node;
		}

		/// <summary>
		/// For a non-empty start tag, scans forward for an end tag with the same name while
		/// counting nested start tags of that name. In
		/// &lt;div&gt;&lt;div&gt;&lt;/div&gt;&lt;/div&gt; the first &lt;/div&gt; only lowers the
		/// depth from 1 to 0, and the second one ends the range. Without a match the range runs to
		/// the end of the list; any other node forms a single-node range.
		/// </summary>
		private LinkedListFragment GetOuterNode(LinkedListNode<AspNode> linkedNode)
		{
			LinkedListNode<AspNode> firstLinkedNode = linkedNode;
			LinkedListNode<AspNode> lastLinkedNode = firstLinkedNode;

			AspNode node = linkedNode.Value;
			if (node.NodeType == AspNodeType.Element && !((AspElement)node).IsEmpty)
			{
				lastLinkedNode = null;
				AspName name = (((AspElement)node).Name);
				int nestingDepth = 0;
				for (linkedNode = linkedNode.Next; linkedNode != null; linkedNode = linkedNode.Next)
				{
					node = linkedNode.Value;
					if (node.NodeType == AspNodeType.EndElement && ((AspEndElement)node).Name == name)
					{
						if (nestingDepth == 0)
						{
							lastLinkedNode = linkedNode;
							break;
						}
						nestingDepth--;
					}
					else if (node.NodeType == AspNodeType.Element && ((AspElement)node).Name == name)
					{
						nestingDepth++;
					}
				}
				if (lastLinkedNode == null)
				{
					lastLinkedNode = this.nodes.Last;
				}
			}

			return new LinkedListFragment(this, firstLinkedNode, lastLinkedNode);
		}

		private bool SplitAndGetRemainingLine(LinkedListNode<AspNode> startNode,
			out LinkedListNode<AspNode> remainingLineLinkedNode)
		{
			return SplitAndGetRemainingLine(startNode, startNode, out remainingLineLinkedNode);
		}

		/// <summary>
		/// Returns true when start through end stands on its own line, and gives back the text node
		/// that holds the line break and indentation before it. Returns false when text follows on
		/// the same line, or when non-whitespace text comes before it on its line.
		/// </summary>
		private bool SplitAndGetRemainingLine(LinkedListNode<AspNode> startNode, LinkedListNode<AspNode> endNode,
			out LinkedListNode<AspNode> remainingLineLinkedNode)
		{
			remainingLineLinkedNode = null;

			if (loader.GetLineNumber(startNode.Value.Content.Start.Offset)
					== loader.GetLineNumber(endNode.Value.Content.End.Offset)
				&& endNode.Next != null && !HasNewLineAtStart(endNode.Next))
			{
				return false;
			}

			LinkedListNode<AspNode> linkedNode = startNode.Previous;

			if (linkedNode != null && HasNewLineAtEnd(linkedNode))
			{
				// When a text node holds no line break, it is merged with the text node before it
				// and the scan repeats. MergeTextNodes returns null for a node that is not text,
				// which ends the loop.
				for (; linkedNode != null; linkedNode = MergeTextNodes(linkedNode.Previous, linkedNode))
				{
					int firstNewLineOffset = -1;

					int nodeLength = linkedNode.Value.Content.Length;
					int offset = nodeLength - 1;
					// Scans backwards from the end of the node; offset tracks the index within the
					// node.
					for (int i = linkedNode.Value.Content.End.Offset; i >= linkedNode.Value.Content.Start.Offset; i--)
					{
						char ch1 = loader.GetChar(i);
						if (!char.IsWhiteSpace(ch1))
						{
							return false;
						}
						if (ch1 == '\n')
						{
							// For "\r\n" the split point moves onto '\r'. In "x\r\n\t" the newline
							// is at index 2, so the split is at 1, giving "x" and "\r\n\t".
							if (i > 0 && loader.GetChar(i - 1) == '\r')
							{
								offset--;
							}
							firstNewLineOffset = offset;
							break;
						}
						offset--;
					}

					if (firstNewLineOffset >= 0)
					{
						// A line break at index 0 means the whole node is the remaining line, so
						// no split is needed.
						if (firstNewLineOffset == 0 || firstNewLineOffset == nodeLength)
						{
							remainingLineLinkedNode = linkedNode;
						}
						else
						{
							LinkedListNode<AspNode> remainingLinkedNode1;
							LinkedListNode<AspNode> remainingLinkedNode2;
							SplitTextNode(linkedNode, firstNewLineOffset,
								out remainingLinkedNode1, out remainingLinkedNode2);
							remainingLineLinkedNode = remainingLinkedNode2;
						}
						return true;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// A position of 0 changes nothing and returns false. Otherwise the node keeps the first
		/// part, re-attached to a new fragment, and a new text node holding the rest is linked
		/// right after it.
		/// </summary>
		private bool SplitTextNode(LinkedListNode<AspNode> linkedNode, int position,
			out LinkedListNode<AspNode> linkedListNode1, out LinkedListNode<AspNode> linkedListNode2)
		{
			linkedListNode1 = null;
			linkedListNode2 = null;

			if (position == 0)
			{
				return false;
			}

			AspNode node = linkedNode.Value;
			string content = node.Content.ToString();
			int start = node.Content.Start.Offset;
			loader.Remove(linkedNode.Value.Content);
			AspTextFragment fragment1 = loader.Insert(start, content.Substring(0, position));
			fragment1.Register();
			linkedNode.Value.AttachFragment(fragment1);
			AspTextFragment fragment2 = loader.Insert(fragment1.End.Offset + 1, content.Substring(position));
			AspTextNode newNode = new AspTextNode(AspNodeType.Text, fragment2);
			nodes.AddAfter(linkedNode, newNode);
			OnAdded(newNode);
			linkedListNode1 = linkedNode;
			linkedListNode2 = linkedNode.Next;

			return true;
		}

		/// <summary>
		/// Only markup-like content is reformatted: trimmed text that starts with '&lt;' or ends
		/// with '&gt;'. Other content is returned unchanged.
		/// </summary>
		private string FormatContent(string content, AspNode referenceNode, LinkedListNode<AspNode> addAfterLinkedNode,
			AspNodeLocation location)
		{
			if (content.Length == 0)
			{
				return content;
			}

			string trimedContent = content.Trim();
			if (trimedContent.Length == 0 || trimedContent[0] != '<' && trimedContent[trimedContent.Length - 1] != '>')
			{
				return content;
			}

			int indentLevel = 0;

			// Children of the reference get its level + 1 and siblings get its level. For First
			// and Last, a nested document uses its host's level + 1, and a root document uses 0.
			switch (location)
			{
				case AspNodeLocation.First:
				case AspNodeLocation.Last:
					if (document.ParentNode != null)
					{
						indentLevel = GetIndentLevel(document.ParentNode) + 1;
					}
					break;
				case AspNodeLocation.FirstChild:
				case AspNodeLocation.LastChild:
					indentLevel = GetIndentLevel(referenceNode) + 1;
					break;
				case AspNodeLocation.Before:
				case AspNodeLocation.After:
					indentLevel = GetIndentLevel(referenceNode);
					break;
			}

			// At level 0 the content is returned trimmed but not indented.
			if (indentLevel > 0)
			{
				StringBuilder sb = new StringBuilder();
				StringReader reader = new StringReader(trimedContent);
				string line = "";
				while ((line = reader.ReadLine()) != null)
				{
					// Each line gets one tab per level. At level 2, "<a/>\n<b/>" becomes two
					// lines, each starting with two tabs, joined by Environment.NewLine.
					sb.Append(new string('\t', indentLevel));
					sb.AppendLine(line);
				}

				trimedContent = sb.ToString().TrimEnd(new char[] { '\r', '\n' });
			}

			return trimedContent;
		}

		/// <summary>
		/// Walks backwards through consecutive text nodes starting at the given node, and returns
		/// true when a '\n' is met before any non-whitespace character. "foo\n  " gives true and
		/// "\n foo" gives false. Returns false for null, or when a node that is not text is reached
		/// first.
		/// </summary>
		private bool HasNewLineAtEnd(LinkedListNode<AspNode> linkedNode)
		{
			for (; linkedNode != null && linkedNode.Value.NodeType == AspNodeType.Text;
				linkedNode = linkedNode.Previous)
			{
				for (int pos = linkedNode.Value.Content.End.Offset; pos >= linkedNode.Value.Content.Start.Offset; pos--)
				{
					char ch = loader.GetChar(pos);
					if (!char.IsWhiteSpace(ch))
					{
						return false;
					}

					if (ch == '\n')
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// The forward counterpart of HasNewLineAtEnd, scanning from the start of the given node
		/// onward.
		/// </summary>
		private bool HasNewLineAtStart(LinkedListNode<AspNode> linkedNode)
		{
			for (; linkedNode != null && linkedNode.Value.NodeType == AspNodeType.Text;
				linkedNode = linkedNode.Next)
			{
				for (int pos = linkedNode.Value.Content.Start.Offset; pos <= linkedNode.Value.Content.End.Offset; pos++)
				{
					char ch = loader.GetChar(pos);
					if (!char.IsWhiteSpace(ch))
					{
						return false;
					}

					if (ch == '\n')
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Only Text nodes can qualify, and only when every character is whitespace.
		/// </summary>
		private bool IsWhiteSpaceNode(AspNode node)
		{
			if (node.NodeType == AspNodeType.Text)
			{
				for (int pos = node.Content.Start.Offset; pos <= node.Content.End.Offset; pos++)
				{
					if (!char.IsWhiteSpace(loader.GetChar(pos)))
					{
						return false;
					}
				}
				return true;
			}
			return false;
		}

		/// <summary>
		/// When both nodes are Text, their text is replaced by one fragment at the first node's
		/// start; the first linked node is kept and the second is unlinked. Returns null otherwise.
		/// </summary>
		private LinkedListNode<AspNode> MergeTextNodes(LinkedListNode<AspNode> linkedNode1,
			LinkedListNode<AspNode> linkedNode2)
		{
			if (linkedNode1.Value.NodeType == AspNodeType.Text && linkedNode2.Value.NodeType == AspNodeType.Text)
			{
				string content = linkedNode1.Value.Content.ToString() + linkedNode2.Value.Content.ToString();
				int start = linkedNode1.Value.Content.Start.Offset;
				loader.Remove(linkedNode2.Value.Content);
				loader.Remove(linkedNode1.Value.Content);
				nodes.Remove(linkedNode2);
				AspTextFragment fragment = loader.Insert(start, content);
				fragment.Register();
				linkedNode1.Value.AttachFragment(fragment);
				return linkedNode1;
			}

			return null;
		}

		#endregion

		#region Interface Implementation

		int ICollection.Count
		{
			get { return Count; }
		}

		bool ICollection.IsSynchronized
		{
			get { return false; }
		}

		/// <summary>
		/// Shares the inner linked list's sync root.
		/// </summary>
		object ICollection.SyncRoot
		{
			get { return ((ICollection)nodes).SyncRoot; }
		}

		void ICollection.CopyTo(Array array, int index)
		{
			((ICollection)nodes).CopyTo(array, index);
		}

		/// <summary>
		/// Enumerates the inner list directly; editing the collection during enumeration makes the
		/// LinkedList enumerator throw.
		/// </summary>
		IEnumerator<AspNode> IEnumerable<AspNode>.GetEnumerator()
		{
			return nodes.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return nodes.GetEnumerator();
		}

		#endregion
	}
}
