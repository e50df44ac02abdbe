/*
 * Holds constant key strings for the form control compatibility level and for what set it.
 */
namespace SelleZo.Sequence.Forms.Web.UI
{
    internal class PageItemsKeys
    {
        internal const string FormControlCompatibilityLevel = "SelleZo.Sequence.Forms.Web.UI.FormControl.CompatibilityLevel";
        internal const string FormControlCompatibilityLevelSetBy = "SelleZo.Sequence.Forms.Web.UI.FormControl.CompatibilityLevelSetBy";
    }
}
