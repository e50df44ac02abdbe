/*
 * Base for transformations that run a per-node step on every node matched by a fixed XPath query
 * over the whole document.
 */
namespace SelleZo.Sequence.Html.Transformations {
	public abstract class XPathHtmlTransformation : IHtmlTransformation {

		protected XPathHtmlTransformation(string xpath) {
			this.XPath = xpath;
		}

		protected string XPath { get; }

		protected abstract void ApplyCore(HtmlNode node, HtmlTransformationContext context);

		public void Apply(HtmlTransformationContext context) {
			foreach (var node in context.Body.DocumentNode.SelectNodes(XPath)) {
				ApplyCore(node, context);
			}
		}
	}
}
