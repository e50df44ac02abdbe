/*
 * Defines the abstract base for listener activities, which can start a workflow, carry a message,
 * name a compensating activity and choose whether they block; each setting is kept through the
 * base class's keyed Get and Set calls.
 */
#pragma warning disable 1591

namespace SelleZo.Sequence.Activities
{
    using System;
    using System.ComponentModel;

    using SelleZo.Sequence.ComponentModel;
    using SelleZo.Sequence.Messaging;

    /// <summary>
    /// Represents Listener base activity.
    /// </summary>
    [Serializable]
    [TypeDescriptionProvider(typeof(ActivityTypeDescriptionProvider<ListenerActivity>))]
    public abstract class ListenerActivity : OperationalActivity, IStartEventActivity, IMessageActivity, ICompensatableActivity, IBlockingActivity
    {
        [RsCategory("CmActivityBehaviorCategory")]
        [RsDisplayName("CmBlockingActivityIsBlocking")]
        [BasicUIBrowsable(true)]
        public virtual bool IsBlocking
        {
            // Defaults to true when nothing is stored, so a listener blocks unless told otherwise;
            // the executor then lets a call resume only Pending instances of it.
            get { return Get("IsBlocking", true); }
            set { Set("IsBlocking", value); }
        }

        [System.ComponentModel.Browsable(false)]
        public virtual SelleZo.Sequence.Messaging.Message Message => GetOrCreate<ListenerActivityMessage>("Message");

        /// <summary>
        /// True whenever a compensating activity reference is set, whatever that reference points
        /// to.
        /// </summary>
        [Browsable(false)]
        public virtual bool HasCompensatingActivity => CompensatingActivity != null;

        [Browsable(false)]
        public virtual ActivityReference CompensatingActivity { get => Get<ActivityReference>("CompensatingActivity"); set => Set("CompensatingActivity", value); }
    }
}
