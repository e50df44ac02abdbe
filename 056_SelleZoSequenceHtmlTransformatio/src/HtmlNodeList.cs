/*
 * Enumerable view over an HtmlAgilityPack node collection that wraps each node on access and
 * treats a null collection as empty.
 */
using System.Collections;
using System.Collections.Generic;

namespace SelleZo.Sequence.Html.Transformations {
	public sealed class HtmlNodeList : IEnumerable<HtmlNode> {

		private readonly HtmlAgilityPack.HtmlNodeCollection nodes;

		internal HtmlNodeList(HtmlAgilityPack.HtmlNodeCollection nodes) {
			this.nodes = nodes;
		}

		public int Count {
			get {
				// HtmlAgilityPack's SelectNodes returns null when nothing matches, so the count is
				// zero in that case.
				return nodes != null ? nodes.Count : 0;
			}
		}

		public HtmlNode this[int index] {
			get {
				return new HtmlNode(nodes[index]);
			}
		}

		public IEnumerator<HtmlNode> GetEnumerator() {
			if (nodes != null) {
				foreach (var node in nodes) {
					yield return new HtmlNode(node);
				}
			}
		}

		IEnumerator IEnumerable.GetEnumerator() {
			return GetEnumerator();
		}
	}
}
