using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using SelleZo.Sequence.Expressions.Compilation;
using SelleZo.Sequence.Management;
using SelleZo.Sequence.Messaging;
using SelleZo.Sequence.Obs;

namespace SelleZo.Sequence
{
    /// <summary>
    /// Represents a view on activity instance in conditional expression. For internal use only.
    /// </summary>
    [Designer(@"SelleZo.Sequence.Design.Expressions.ActivityViewExpressionTreeDesigner, " +
        @"SelleZo.Sequence.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1",
        @"SelleZo.Sequence.Design.Expressions.IExpressionTreeDesigner, " +
        @"SelleZo.Sequence.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1")]
    [DebuggerDisplay("Name={ActivityName}, Id={ActivityInstanceId}")]
    public class ActivityView
    {
        #region Fields

        /// <summary>
        /// Created lazily by EnsureScope; Index is set at the same time.
        /// </summary>
        private ActivityViewEnumerable scope;
        private UserView createdBy;
        private UserView updatedBy;
		
		private Activity activity;
		private ActivityInstance owner;

		/// <summary>
		/// Position of this view within its scope; EnsureScope sets it to the scope's count.
		/// </summary>
		private int index;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ActivityView"/> class.
        /// </summary>
		/// <param name="activity">The activity.</param>
        public ActivityView(Activity activity)
        {
            // The activity may be null; the Activity property then falls back to the scope, which
            // needs SetOwner to have been called.
            this.activity = activity;
        }

        #endregion

        #region Properties

        #region Instance Properties

        /// <summary>
        /// Gets activity instance ID.
        /// </summary>
        /// <value>The activity instance ID.</value>
        public Int64 ActivityInstanceId
        {
			get
			{
                // Instance properties read through owner, so SetOwner must run before they are
                // used.
                return this.owner.Id;
			}
		}

        /// <summary>
        /// Gets activity ID.
        /// </summary>
        /// <value>The activity ID.</value>
        public Guid ActivityId
        {
            get
            {
                return this.Activity.Id;
            }
        }

        /// <summary>
        /// Gets activity name.
        /// </summary>
        /// <value>The activity name.</value>
        public String ActivityName
        {
            get
            {
                return this.Activity.Name;
            }
        }

        /// <summary>
        /// Gets activity alias.
        /// </summary>
        /// <value>The activity alias.</value>
        public String ActivityAlias
        {
            get
            {
                return this.Activity.Alias;
            }
        }

        /// <summary>
        /// Gets activity instance creation date.
        /// </summary>
        /// <value>The activity instance creation date.</value>
        public DateTime CreatedAt
        {
            get
            {
                return this.owner.CreatedAt;
            }
        }

        /// <summary>
        /// Gets activity instance creator.
        /// </summary>
        /// <value>The activity instance creator.</value>
		public UserView CreatedBy
        {
        	get
        	{
        		// Built once and kept, so later changes to the owner's creator are not seen by
        		// this view.
        		if (this.createdBy == null)
        		{
        			this.createdBy = new UserView(this.owner.CreatedBy);
        		}

        		return this.createdBy;
        	}
        }

        /// <summary>
        /// Gets activity instance last update date.
        /// </summary>
        /// <value>The activity instance last update date.</value>
        public DateTime? UpdatedAt
        {
            get
            {
                return this.owner.UpdatedAt;
            }
        }

        /// <summary>
        /// Gets activity instance last updater.
        /// </summary>
        /// <value>The activity instance last    updater.</value>
		public UserView UpdatedBy
		{
			get
			{
				// Stays null until the owner has an updater; after that it is cached like
				// CreatedBy.
				if (this.updatedBy == null && this.owner.UpdatedBy != null)
				{
					this.updatedBy = new UserView(this.owner.UpdatedBy);
				}

				return this.updatedBy;
			}
		}

        /// <summary>
        /// Gets activity instance completion date.
        /// </summary>
        /// <value>The activity instance completion date.</value>
        public DateTime? CompletedAt
        {
            get
            {
                return this.owner.CompletedAt;
            }
        }

        /// <summary>
        /// Gets activity instance status.
        /// </summary>
        /// <value>The activity instance status.</value>
        public ActivityInstanceStatus Status
        {
            get
            {
                return this.owner.Status;
            }
        }

        /// <summary>
        /// Gets activity instance result.
        /// </summary>
        /// <value>The activity instance result.</value>
        public ActivityInstanceResult Result
        {
            get
            {
                return this.owner.Result;
            }
        }

        /// <summary>
        /// Gets activity instance source instance ID.
        /// </summary>
        /// <value>The activity instance source instance ID.</value>
        public Int64? SourceActivityInstanceId
        {
            get
            {
                return this.owner.SourceActivityInstanceId;
            }
        }

        /// <summary>
        /// Gets messages instances.
        /// </summary>
        /// <value>The messages instances.</value>
        public virtual IEnumerable<MessageView> Messages
        {
            get
            {
                // Deferred query: a new MessageView is made for each message on every enumeration.
                return from m in this.owner.MessagesInstances select new MessageView(m);
            }
        }

        /// <summary>
        /// Gets the extensions.
        /// </summary>
		[ActivityViewExtensionExpressionNormalizer]
        public IDictionary<string, object> Extensions
        {
            get
            {
                //We don't want to add a permanent public member that will show up in WorkflowDesigner's Intellisense 
                //So we are using an expression normalizer to replace ".Extensions.MyProp" with ".Extensions['MyProp']"
                //If we are to use ".Items" for that purpose then a conditional expression would look like:
                //<expr>....Activity1["Items"]["Key"]</expr>.

                return new ActivityExtensionViewDictionary(this);
            }
        }

        #endregion
        
        #region Helpers

        /// <summary>
        /// Gets the activity.
        /// </summary>
        /// <value>The activity.</value>
        protected internal Activity Activity
        {
			get
			{
				if (this.activity != null)
				{
					return this.activity;
				}

				this.EnsureScope();
				return this.scope.Activity;
			}
        }

		/// <summary>
		/// Gets the activity instance value store.
		/// </summary>
		/// <value>The activity instance value store.</value>
		protected internal ActivityInstance Owner
		{
			get
			{
				return this.owner;
			}
		}

		internal int Index
		{
			get
			{
				return this.index;
			}
			set
			{
				this.index = value;
			}
		}

        #endregion

        #endregion

        #region Methods

        /// <summary>
        /// Gets the specified source activity.
        /// </summary>
        /// <param name="activityName">Name of the activity.</param>
        /// <returns></returns>
		[MethodBasedActivityExpressionNormalizer]
        public ActivityView SourceActivity(String activityName)
        {
			// Case-insensitive name match; the first matching source instance wins, and null is
			// returned when none match.
			ActivityInstance sourceActivityInstance =
                (from ai in this.owner.UnsafeGetSourceActivityInstances()
                where String.Compare(activityName, ai.Activity.Name, true) == 0
                select ai).FirstOrDefault();

            if (sourceActivityInstance != null)
            {
				this.EnsureScope();
                return this.scope.WorkflowView.Activity(sourceActivityInstance);
            }

            return null;
        }

        /// <summary>
        /// Gets the specified group of activities.
        /// </summary>
        /// <param name="groupName">Name of the group.</param>
        /// <returns></returns>
		[ActivityGroupExpressionNormalizer]
        public ActivityView Group(String groupName)
        {
        	this.EnsureScope();
        	return this.scope.Group(groupName);
        }

		/// <summary>
		/// Gets the specified group of activities current index.
		/// </summary>
		/// <param name="groupName">Name of the group.</param>
		/// <returns></returns>
		public int GroupIndex(String groupName)
		{
			this.EnsureScope();
			return this.scope.GroupIndex(groupName);
		}

		/// <summary>
		/// Gets the activities instances enumerable scope.
		/// </summary>
		/// <returns></returns>
		[ActivityEnumerableExpressionNormalizer]
		public ActivityViewEnumerable Scope()
		{
			this.EnsureScope();
			return this.scope;
		}

        #endregion

        #region Overrides

        /// <summary>
        /// Returns activity name as the string representation of this view.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String"/> that represents the current view.
        /// </returns>
        public override string ToString()
        {
            // Uses the field and not the Activity property, so it throws when the view was built
            // with a null activity.
            return this.activity.Name;
        }

        #endregion

		internal void SetOwner(ActivityInstance owner)
		{
			this.owner = owner;
		}

    	/// <summary>
		/// Gets the typed item.
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="name">The item's name.</param>
		/// <returns></returns>
		protected T GetItem<T>(String name) where T : class
        {
            return this.owner.Items[name] as T;
        }

		/// <summary>
		/// Sets the item.
		/// </summary>
		/// <param name="name">The item's name.</param>
		/// <param name="value">The item's new value.</param>
		protected void SetItem(String name, Object value)
        {
            this.owner.Items[name] = value;
        }

        /// <summary>
        /// Builds a new WorkflowView over the owner's run on first use. Index becomes the full
        /// scope count, and Count() enumerates the whole scope to get it.
        /// </summary>
        private void EnsureScope()
        {
			if (this.scope == null)
			{
				WorkflowView workflowView = new WorkflowView(this.owner.WorkflowInstance);
				this.scope = workflowView.CreateScope(this.owner.Activity);
				this.index = this.scope.Count();
			}
        }
    }
}
