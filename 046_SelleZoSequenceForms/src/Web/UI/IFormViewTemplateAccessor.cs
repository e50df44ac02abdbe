/*
 * Lets a component read or replace the form view template it uses.
 */
using SelleZo.Sequence.Forms.Core;

namespace SelleZo.Sequence.Forms.Web.UI
{
    public interface IFormViewTemplateAccessor
    {
        IFormViewTemplate Template { get; set; }
    }
}
