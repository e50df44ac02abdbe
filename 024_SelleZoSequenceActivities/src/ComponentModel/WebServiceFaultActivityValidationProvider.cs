using System;
using SelleZo.Sequence.ComponentModel;

namespace SelleZo.Sequence.Activities
{
	/// <summary>
	/// See <see cref="WebServiceOutputActivityValidationProvider"/>; the fault step reports an
	/// input activity of another type with its own message.
	/// </summary>
	internal sealed class WebServiceFaultActivityValidationProvider : ValidationProvider
	{
		public override Validator GetValidator(object instance, IServiceProvider serviceProvider)
		{
			var activity = (WebServiceFaultActivity)instance;
			return new WebServiceResponseActivityValidator(activity, activity.InputActivity, Rs.CmValWebServiceFaultActivityUnsupportedType);
		}
	}
}
