/*
 * Supplies type descriptors for DynamicTaskActivity. The provider chains to the provider
 * registered for Activity and wraps each descriptor it returns in a
 * DynamicTaskActivityTypeDescriptor.
 */
namespace SelleZo.Sequence.HotOperations.ComponentModel
{
    using System;
    using System.ComponentModel;
    using SelleZo.Sequence;
    using SelleZo.Sequence.ComponentModel;
    using SelleZo.Sequence.HotOperations.Activities;

    internal sealed class DynamicTaskActivityTypeDescriptionProvider : TypeDescriptionProvider
    {
        /// <summary>
        /// Taking Activity's current provider as the parent keeps its metadata as the fallback for
        /// anything this provider does not change.
        /// </summary>
        public DynamicTaskActivityTypeDescriptionProvider()
            : base(TypeDescriptor.GetProvider(typeof(Activity)))
        {
        }

        public override ICustomTypeDescriptor GetTypeDescriptor(Type objectType, object instance)
        {
            // The base descriptor is wrapped as the parent, not replaced.
            return new DynamicTaskActivityTypeDescriptor(objectType, base.GetTypeDescriptor(objectType, instance));
        }
    }

    /// <summary>
    /// Type descriptor for a DynamicTaskActivity
    /// </summary>
    internal sealed class DynamicTaskActivityTypeDescriptor : DefaultOperationActivityTypeDescriptor<DynamicTaskActivity>
    {
        /// <inheritdoc />
        public DynamicTaskActivityTypeDescriptor(Type objectType, ICustomTypeDescriptor parent)
            : base(objectType, parent)
        {
        }
    }
}
