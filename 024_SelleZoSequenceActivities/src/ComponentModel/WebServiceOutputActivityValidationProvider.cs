using System;
using SelleZo.Sequence.ComponentModel;

namespace SelleZo.Sequence.Activities
{
	/// <summary>
	/// Validates a step that answers a web service call (output or fault): its input activity must
	/// be set, must exist and must be a web service listener.
	/// </summary>
	internal sealed class WebServiceOutputActivityValidationProvider : ValidationProvider
	{
		public override Validator GetValidator(object instance, IServiceProvider serviceProvider)
		{
			var activity = (WebServiceOutputActivity)instance;
			return new WebServiceResponseActivityValidator(activity, activity.InputActivity, Rs.CmValWebServiceOutputInputActivityUnsupportedType);
		}
	}
}
