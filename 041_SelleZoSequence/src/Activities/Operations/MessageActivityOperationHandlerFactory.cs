/*
 * Static entry points that build the send, recall and reassign handlers for message activity
 * contexts, each constrained to the matching context interface.
 */
using SelleZo.Sequence.Operations;
using SelleZo.Sequence.Security.AccessControl;
using SelleZo.Sequence.Messaging;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Activities.Operations
{
    public sealed class MessageActivityOperationHandlerFactory
    {
        /// <summary>
        /// Private so the class is only used through its static methods.
        /// </summary>
        private MessageActivityOperationHandlerFactory()
        {
        }

        public static OperationHandler<T> CreateSendMessageOperationHandler<T>() 
            where T : ActivityOperationContext, ISendMessageOperationContext
        {
            // Unlike the task factory, each call builds a new handler instead of returning a
            // shared instance.
            return new SendMessageOperationHandler<T>();
        }

        public static OperationHandler<T> CreateRecallMessageOperationHandler<T>() 
            where T : ActivityOperationContext, IRecallMessageOperationContext
        {
            return new RecallMessageOperationHandler<T>();
        }

        public static OperationHandler<T> CreateReassignMessageOperationHandler<T>()
            where T : ActivityOperationContext, IReassignMessageOperationContext
        {
            return new ReassignMessageOperationHandler<T>();
        }
    }
}
