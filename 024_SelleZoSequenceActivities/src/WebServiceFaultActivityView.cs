#region

using SelleZo.Sequence.Data;

#endregion

namespace SelleZo.Sequence.Activities
{
	/// <summary>
	/// Represents the web service fault activity view. The view is a result of workflow execution.
	/// </summary>
	[System.ComponentModel.Designer(AssemblyInfo.WebServiceFaultActivityViewExpressionTreeDesigner, AssemblyInfo.IExpressionTreeDesigner)]
	public sealed class WebServiceFaultActivityView : DataBoundActivityView
	{
		string faultString;

		#region Constructors
		public WebServiceFaultActivityView(WebServiceFaultActivity activity)
            : base(activity)
		{
		}
		#endregion

		#region Properties
		/// <summary>
		/// Gets the fault string.
		/// </summary>
		/// <value>The fault string.</value>
		public string FaultString
		{
			get
			{
				EnsureFaultString();
				return faultString;
			}
		}
		#endregion

		#region Methods
		private void EnsureFaultString()
		{
			// Cached across calls: once found, or set to empty when nothing was stored, the
			// database is not read again.
			if (faultString == null)
			{
				faultString = GetItem<string>("FaultString");
				if (faultString == null)
				{
					var dataView = Data;
					// When several rows exist, the last row's fault text is used.
					if (dataView != null && dataView.Count > 0)
						faultString = dataView[dataView.Count - 1][WebServiceFaultActivityTableParameters.FaultStringField] as string;

					// Empty marks "looked and found nothing", so later reads skip the lookup.
					if (faultString == null)
						faultString = string.Empty;
					SetItem("FaultString", faultString);
				}
			}
		}
		#endregion
	}
}
