/*
 * Declares the public messaging surface. It loads a message instance by id and sends it. It
 * toggles read and open states, adds message instances for recipients within a workflow and
 * activity instance, and spreads recipients by load balancing. It also fetches or returns task
 * instances and raises the TaskFetched and TaskReturned events for observers.
 */
using SelleZo.Sequence.Obs;
using System;
using System.Collections.Generic;

namespace SelleZo.Sequence.Runtime
{
    public interface IMessagingService
    {                
        Messaging.MessageInstance GetMessageInstance(long messageInstanceId);
        /// <summary>
        /// The generic overload restricts T to MessageInstance or a subtype.
        /// </summary>
        T GetMessageInstance<T>(long messageInstanceId) where T : Messaging.MessageInstance;

        void Send(Messaging.MessageInstance messageInstance);        
        void MarkAsRead(long messageInstanceId);
        void MarkAsUnread(long messageInstanceId);
        void CloseMessageInstance(long messageInstanceId);
        void OpenMessageInstance(long messageInstanceId);

        Messaging.MessageInstance AddMessageInstance(WorkflowInstance workflowInstance, ActivityInstance activityInstance, Messaging.RecipientCreationResult recipient, Messaging.Message message);
        /// <summary>
        /// Returns an ICollection of the created instances.
        /// </summary>
        ICollection<Messaging.MessageInstance> AddMessageInstances(WorkflowInstance workflowInstance, ActivityInstance activityInstance, IEnumerable<Messaging.RecipientCreationResult> recipients, Messaging.Message message);        
        /// <summary>
        /// Takes and returns RecipientCreationResult sequences, so its output can be passed
        /// straight to AddMessageInstances.
        /// </summary>
        IEnumerable<Messaging.RecipientCreationResult> CalculateLoadBalancingRecipients(IEnumerable<Messaging.RecipientCreationResult> recipients);

        /// <summary>
        /// Fetch and return each accept either an id or a TaskInstance object.
        /// </summary>
        void FetchTaskInstance(long taskInstanceId);
        void FetchTaskInstance(Messaging.TaskInstance taskInstance);
        void ReturnTaskInstance(long taskInstanceId);
        void ReturnTaskInstance(Messaging.TaskInstance taskInstance);                
        
        event EventHandler<Messaging.TaskFetchReturnEventArgs> TaskFetched;
        event EventHandler<Messaging.TaskFetchReturnEventArgs> TaskReturned;
    }
}
