/*
 * Writes a list of key/value assignments into a workflow instance's variables through its
 * executor. A flag passed through decides whether errors are thrown. It must run inside an
 * activity execution. The target is the current instance when the id matches, otherwise one loaded
 * through the execution service.
 */
using System.ComponentModel;

using System.Collections.Generic;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Operations;
using SelleZo.Sequence.Runtime;
using System.Linq;
using SelleZo.Sequence.BuiltInCommands.Utility;

namespace SelleZo.Sequence.BuiltInCommands.Commands
{
	/// <summary>
	/// Class for set variable of workflow command
	/// </summary>
	[BuiltInCommandService]
	public class SetVariableCommand
	{
		/// <summary>
		/// One assignment: Key names the variable, and Value is the object to store in it.
		/// </summary>
		[RsDescription("CmSetVariableCommandVariableAssignmentInputDescription")]
		public class WorkflowVariableAssignment
		{
			public string Key { get; set; }
			public object Value { get; set; }
		}
		/// <summary>
		/// Sets the variable.
		/// </summary>
		/// <param name="workflowInstanceId">The workflow instance id.</param>
		[RsCategory("CmCommandCategoryCategoryProcessOperations"), RsDisplayName("CmSetVariableCommandDisplayName"), RsDescription("CmSetVariableCommandDescription")]
		[BuiltInCommandOperation()]
		public void SetVariable([RsDescription("CmSetVariableCommand1WorkflowInstanceIdInputDescription")]long workflowInstanceId, [RsDescription("CmSetVariableCommand1ThrowOnErrorInputDescription")]bool throwOnError, [System.ComponentModel.TypeConverter(typeof(SetVariableCommandWebUITypeConverter))][RsDescription("CmSetVariableCommand1VariablesInputDescription")]List<WorkflowVariableAssignment> variables)
		{
			var ctx = ActivityExecutionContext.Current;
			var engine = WorkflowRuntime.Engine;

			WorkflowInstance wi = null;

			#region validations
			// A null list is rejected before the context check; an empty list passes and yields an
			// empty dictionary.
			Utility.Guard.ArgumentNotNull("variables", variables);

			if (ctx == null)
			{
				throw ThrowUtil.SetVariableCommandNotInActivityScope();
			}
			#endregion validations

			if (ctx == null || workflowInstanceId != ctx.WorkflowInstance.Id)
			{
				wi = engine.GetService<IWorkflowExecutionService>().GetWorkflowInstance(workflowInstanceId);
			}
			else
			{
				wi = ctx.WorkflowInstance;
			}

			// ToDictionary throws ArgumentException on a duplicate Key and ArgumentNullException
			// on a null Key, before any variable is updated.
			WorkflowExecutor.GetExecutor(wi).UpdateInstanceVariables(variables.ToDictionary(k => k.Key, v => v.Value), throwOnError);
		}
	}
}
