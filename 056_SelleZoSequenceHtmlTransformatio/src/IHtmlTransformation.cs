/*
 * A single step run against a document through its shared transformation context.
 */
namespace SelleZo.Sequence.Html.Transformations {
	public interface IHtmlTransformation {
		void Apply(HtmlTransformationContext context);
	}
}
