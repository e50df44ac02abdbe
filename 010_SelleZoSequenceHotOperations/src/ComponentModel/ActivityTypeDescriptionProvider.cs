using System;
using System.ComponentModel;
using SelleZo.Sequence.ComponentModel;

namespace SelleZo.Sequence.HotOperations.ComponentModel
{
	/// <summary>
	/// This part's type description provider of its activities (each part has its own): describes T
	/// through the default operational-activity descriptor over the reflected metadata of the type.
	/// </summary>
	internal class ActivityTypeDescriptionProvider<T> : TypeDescriptionProvider
	{
		public ActivityTypeDescriptionProvider()
			: base(TypeDescriptor.GetProvider(typeof(Activity)))
		{
		}

		public override ICustomTypeDescriptor GetTypeDescriptor(Type objectType, object instance)
		{
			return new DefaultOperationActivityTypeDescriptor<T>(objectType, base.GetTypeDescriptor(objectType, instance));
		}
	}
}
