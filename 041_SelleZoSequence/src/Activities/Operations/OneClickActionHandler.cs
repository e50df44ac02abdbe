/*
 * Base for handlers that run a one click action command from its OneClickActionContext.
 */
using SelleZo.Sequence.Operations;

namespace SelleZo.Sequence.Activities.Operations
{
    public abstract class OneClickActionHandler
        : OperationHandler<OneClickActionContext>
    {
        protected OneClickActionHandler()
        {

        }
    }
}
