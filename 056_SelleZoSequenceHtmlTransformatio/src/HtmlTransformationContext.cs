/*
 * Carries the document being transformed into each transformation's Apply call.
 */
namespace SelleZo.Sequence.Html.Transformations {
	public sealed class HtmlTransformationContext {
		internal HtmlTransformationContext(HtmlDocument body) {
			Body = body;
		}

		public HtmlDocument Body { get; }
	}
}
