/*
 * Two abstract bases rewrite the src of each img node. The export base passes each parsed data URI
 * to a subclass and stores the string it returns. The import base passes the raw src and stores
 * the returned DataUri as text.
 */
namespace SelleZo.Sequence.Html.Transformations {
	public abstract class Base64ImageExportTransformation : XPathHtmlTransformation {

		protected abstract string ApplyCore(DataUri dataUri, HtmlTransformationContext context);

		protected Base64ImageExportTransformation() : base("//img") {
		}

		protected sealed override void ApplyCore(HtmlNode node, HtmlTransformationContext context) {
			DataUri dataUri;
			// A null or non-data src fails to parse, so the node is left unchanged.
			if (DataUri.TryParse(node.GetAttributeValue("src"), out dataUri)) {
				node.SetAttributeValue("src", ApplyCore(dataUri, context));
			}
		}
	}

	public abstract class Base64ImageImportTransformation : XPathHtmlTransformation {

		protected abstract DataUri ApplyCore(string src, HtmlTransformationContext context);

		protected Base64ImageImportTransformation() : base("//img") {
		}

		protected sealed override void ApplyCore(HtmlNode node, HtmlTransformationContext context) {
			var result = ApplyCore(node.GetAttributeValue("src"), context);

			// A null result leaves src as it was.
			if (result != null) {
				node.SetAttributeValue("src", result.ToString());
			}
		}
		
	}
}
