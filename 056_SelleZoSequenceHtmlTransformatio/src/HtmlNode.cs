/*
 * Wraps an HtmlAgilityPack node for attribute access and XPath selection, wrapping each selected
 * node in a new object.
 */
namespace SelleZo.Sequence.Html.Transformations {
	public class HtmlNode {

		HtmlAgilityPack.HtmlNode node;

		internal HtmlNode(HtmlAgilityPack.HtmlNode node) {
			this.node = node;
		}

		public string GetAttributeValue(string name) {
			// A missing attribute comes back as null rather than an empty string.
			return node.GetAttributeValue(name, null);
		}

		public void SetAttributeValue(string name, string value) {
			node.SetAttributeValue(name, value);
		}

		public HtmlNodeList SelectNodes(string xpath) {
			return new HtmlNodeList(node.SelectNodes(xpath));
		}

		public HtmlNode SelectSingleNode(string xpath) {
			var node = this.node.SelectSingleNode(xpath);
			if (node != null) {
				return new HtmlNode(node);
			}

			return null;
		}
	}
}
