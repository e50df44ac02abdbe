/*
 * The base for pages that edit a single form field: the page's designer comes from
 * FormDesignerFactoryProvider, and the field is loaded through the host's IFormLoaderService.
 */
using SelleZo.Sequence.Forms;
using SelleZo.Sequence.Runtime;
using System.Web;
using System.Web.UI;

namespace SelleZo.Sequence.Design.Web.UI.Forms
{
    public abstract class FormFieldPage : FormPage<FormField>
    {
        internal override FormDesigner CreateDesigner()
        {
            return FormDesignerFactoryProvider.Create(this);
        }

        protected sealed override FormField GetWorkflowElement(IWorkflowDesignService service)
        {
            return Host.GetService<IFormLoaderService>().LoadField();
        }
    }
}
