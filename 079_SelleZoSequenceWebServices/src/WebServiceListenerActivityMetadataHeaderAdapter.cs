using System;
using SelleZo.Sequence.Activities;

namespace SelleZo.Sequence.Web.Services
{
    /// <summary>
    /// Adapter for the ActivityMetadataHeader class.
    /// </summary>
    public class WebServiceListenerActivityMetadataHeaderAdapter : IListenerActivityHeader, IListenerActivityHeader2
    {
        /// <summary>
        /// Specifies workflow space id.
        /// </summary>
        public virtual Guid? WorkflowSpaceId
        {
            get { return null; }
        }

        /// <summary>
        /// Specifies workflow space name.
        /// </summary>
        public virtual string WorkflowSpaceName
        {
            get { return null; }
        }

        /// <summary>
        /// Specifies workflow id.
        /// </summary>
        public virtual Guid? WorkflowId
        {
            get { return null; }
        }

        /// <summary>
        /// Specifies workflow name.
        /// </summary>
        public virtual string WorkflowName
        {
            get { return null; }
        }

        /// <summary>
        /// Specifies activity id.
        /// </summary>
        public virtual Guid? ActivityId
        {
            get { return null; }
        }

        /// <summary>
        /// Specifies activity name.
        /// </summary>
        public virtual string ActivityName
        {
            get { return null; }
        }

        /// <summary>
        /// Specifies workflow instance id.
        /// </summary>
        public virtual long? WorkflowInstanceId
        {
            get { return null; }
        }

        /// <summary>
        /// Specifies activity instance id.
        /// </summary>
        public virtual long? ActivityInstanceId
        {
            get { return null; }
        }

        /// <summary>
        /// Specifies master workflow instance id.
        /// </summary>
        public virtual long? MasterWorkflowInstanceId
        {
            get { return null; }
        }

        /// <summary>
        /// Specifies the caller id.
        /// </summary>
        public virtual int? CallerId
        {
            get { return null; }
        }

        /// <summary>
        /// The explicit interface members turn missing values into their defaults: Guid.Empty and
        /// 0.
        /// </summary>
        Guid IListenerActivityHeader.WorkflowSpaceId
        {
            get
            {
                return WorkflowSpaceId.GetValueOrDefault();
            }
        }

        Guid IListenerActivityHeader.WorkflowId
        {
            get
            {
                return WorkflowId.GetValueOrDefault();
            }
        }

        Guid IListenerActivityHeader.ActivityId
        {
            get
            {
                return ActivityId.GetValueOrDefault();
            }
        }

        long IListenerActivityHeader.WorkflowInstanceId
        {
            get
            {
                return WorkflowInstanceId.GetValueOrDefault();
            }
        }

        long IListenerActivityHeader.ActivityInstanceId
        {
            get
            {
                return ActivityInstanceId.GetValueOrDefault();
            }
        }

        long IListenerActivityHeader2.MasterWorkflowInstanceId
        {
            get
            {
                return MasterWorkflowInstanceId.GetValueOrDefault();
            }
        }
    }
}
