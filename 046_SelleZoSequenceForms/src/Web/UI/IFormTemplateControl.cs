/*
 * Internal contract for objects that expose their form template control.
 */
namespace SelleZo.Sequence.Forms.Web.UI
{
    internal interface IFormTemplateControl
    {
        FormTemplateControl FormTemplateControl { get; }
    }
}
