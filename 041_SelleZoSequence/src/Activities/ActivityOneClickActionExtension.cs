/*
 * Base class for extensions on an OperationalActivity that keep a OneClickAction in the element's
 * keyed store and let a subclass supply the executor that runs its commands. The type description
 * provider changes how the OneClickAction property is described to designers.
 */
using System;
using SelleZo.Sequence.Activities.Operations;
using SelleZo.Sequence.ComponentModel;

namespace SelleZo.Sequence.Activities
{
    [Serializable]
    [System.ComponentModel.TypeDescriptionProvider(typeof(ActivityOneClickActionTypeDescriptionProvider))]
    public abstract class ActivityOneClickActionExtension<T> : SelleZo.Sequence.WorkflowElementExtension<T>, IActivityOneClickActionExtension
        where T : OperationalActivity
    {
        protected ActivityOneClickActionExtension()
            : base()
        {

        }

        protected abstract OneClickActionExecutor GetExecutor(Object instance);

        [BasicUIBrowsable(true)]
        public OneClickAction OneClickAction
        {
            get { return Get<OneClickAction>("OneClickAction"); }
            set { Set("OneClickAction", value); }
        }

        /// <summary>
        /// Explicit interface member that only forwards to the protected abstract GetExecutor.
        /// </summary>
        OneClickActionExecutor IActivityOneClickActionExtension.GetExecutor(object instance)
        {
            return this.GetExecutor(instance);
        }
    }
}
