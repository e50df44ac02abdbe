using SelleZo.Sequence.Messaging;
using SelleZo.Sequence.BackgroundRuntime;
using SelleZo.Sequence.DocMan;
using SelleZo.Sequence.DocMan.Configuration;
using SelleZo.Sequence.DocMan.Transportation;
using SelleZo.Sequence.Processes;
using SelleZo.Sequence.Processes.EventProvision;
using SelleZo.Sequence.Processes.Personalization;
using SelleZo.Sequence.Rules;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.WindowsServices.BRS.BuiltinTherads
{
	/// <summary>
	/// It retries sub-workflow activity execution for those subworkflow instances which are in closed state.
	/// It has been introduced as resolution for the problem of host runtime was not able to execute activity during job when sub task completed.
	/// </summary>
	public interface IStuckSubWorkflowActivityExecutor
	{
		/// <summary>
		/// Executes subworkflow activity.
		/// </summary>
		void Execute(IWorkflowEngine engine, int numOfServices, int modValue, int pageSize, ref bool abort);
	}
}
