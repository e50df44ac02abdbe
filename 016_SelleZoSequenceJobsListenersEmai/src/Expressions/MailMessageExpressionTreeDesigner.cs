/*
 * Declares a public designer class with no members and no base class.
 */
using SelleZo.Sequence.Design.Expressions;

namespace SelleZo.Sequence.Jobs.Listeners.Email.Design.Expressions
{
    public class MailMessageExpressionTreeDesigner
    {

    }
}
