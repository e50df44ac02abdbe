/*
 * Expression wizard page for message attachments; it keeps the base wizard's behavior unchanged.
 */
namespace SelleZo.Sequence.Design.Web.UI.Messaging
{
    using SelleZo.Sequence.Design.Web.UI.Expressions;

    public class MessageAttachmentExpressionWizard : WorkflowExpressionWizard
    {
        protected override void CreateChildControls()
        {
            base.CreateChildControls();
        }
    }
}
