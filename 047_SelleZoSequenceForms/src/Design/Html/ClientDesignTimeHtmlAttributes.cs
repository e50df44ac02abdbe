/*
 * Attribute names that HtmlElement writes to mark an element's design-time capabilities for the
 * client; each carries "true" except the tag alias.
 */
namespace SelleZo.Sequence.Forms.Design.Html
{
    internal class ClientDesignTimeHtmlAttributes
    {
        internal const string TagAlias = "__ds__ta";
        internal const string HasActionList = "__ds__a";
        internal const string AllowMove = "__ds__m";
        internal const string AllowResizeE = "__ds__rE";
        internal const string AllowResizeS = "__ds__rS";
        internal const string CanHaveChildren = "__ds__hc";
        internal const string AllowContentEdit = "__ds__e";
    }
}
