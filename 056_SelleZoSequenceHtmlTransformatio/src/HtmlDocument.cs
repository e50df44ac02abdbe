/*
 * Wraps an HtmlAgilityPack document. It loads the document from a string, runs transformations
 * over it and serialises it back through ToString.
 */
namespace SelleZo.Sequence.Html.Transformations {
	public sealed class HtmlDocument {

		readonly HtmlAgilityPack.HtmlDocument doc;

		private HtmlDocument(HtmlAgilityPack.HtmlDocument doc) {
			this.doc = doc;
		}

		public HtmlNode DocumentNode {
			get {
				return new HtmlNode(doc.DocumentNode);
			}
		}

		public static HtmlDocument LoadFromString(string body) {
			var doc = new HtmlAgilityPack.HtmlDocument();

			// A null or empty body skips loading and yields an empty document.
			if (!string.IsNullOrEmpty(body)) {
				doc.LoadHtml(body);
			}

			return new HtmlDocument(doc);
		}

		public void ApplyTransformations(params IHtmlTransformation[] transformations) {
			// One context is shared, and transformations run in argument order, each seeing
			// earlier edits.
			var context = new HtmlTransformationContext(this);

			foreach (var transformation in transformations) {
				transformation.Apply(context);
			}
		}

		public override string ToString() {
			return doc.DocumentNode.OuterHtml;
		}
	}
}
