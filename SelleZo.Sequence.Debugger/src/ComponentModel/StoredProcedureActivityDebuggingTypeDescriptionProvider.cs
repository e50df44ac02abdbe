using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Data;

namespace SelleZo.Sequence.Diagnostics.ComponentModel
{
	/// <summary>
	/// A stored procedure activity adds the procedure it calls and one line a parameter
	/// (its direction and value).
	/// </summary>
	public class StoredProcedureActivityDebuggingTypeDescriptionProvider : OperationalActivityDebuggingTypeDescriptionProvider
	{
		protected override void AddInstanceValues(DebuggingTypeDescriptor descriptor, WorkflowInstance workflowInstance, ActivityInstance activityInstance, Activity activity)
		{
			base.AddInstanceValues(descriptor, workflowInstance, activityInstance, activity);
			var procedure = (StoredProcedureActivity)activity;
			descriptor.Add("Stored procedure", "Procedure", () => procedure.StoredProcedureName);
			foreach (DbDataSourceParameter parameter in procedure.Parameters)
			{
				DbDataSourceParameter shown = parameter;
				descriptor.Add("Stored procedure", parameter.ParameterName, () => shown.Direction + ": " + shown.Value);
			}
		}
	}
}
