using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Diagnostics;
using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence.WindowsServices.BRS.BuiltinTherads
{
	/// <summary>
	/// Feeds the file listener steps of the active workflows: each listener's file data source (a
	/// query over the files of its folder) is read, and every row is handed, by column name, to the
	/// listener's waiting activity instances, as the database listener does with its rows.
	/// </summary>
	public class FileListener : IFileListener
	{
		public void Listen(IWorkflowEngine engine, int numOfServices, int modValue, ref bool bAbort)
		{
			try
			{
				var definitionService = engine.GetServiceWithCheck<IWorkflowDefinitionService>();

				List<FileListenerActivity> fileListeners = definitionService
					.Workflows
					.Where(wf => wf.IsActive)
					.SelectMany(wf => wf.Activities)
					.OfType<FileListenerActivity>()
					.Where(act => act.SourceActivities != null && act.SourceActivities.Count > 0)
					.ToList();

				foreach (var fileListener in fileListeners)
				{
					if (bAbort)
					{
						break;
					}

					try
					{
						DataSet files = (DataSet)(fileListener.FileDataSource.GetExecutor() as DbDataSourceExecutor).Execute();

						foreach (DataRow dataRow in files.Tables[0].Rows)
						{
							var parameters = new Dictionary<string, object>();
							foreach (DataColumn col in files.Tables[0].Columns)
							{
								parameters[col.ColumnName] = dataRow[col.ColumnName];
							}

							var selectArgs = new ActivityInstanceSelectArguments();
							selectArgs.ActivityId = fileListener.Id;
							selectArgs.ExecutableOnly = true;
							selectArgs.StatusFilter.Add(ActivityInstanceStatus.Pending);

							ListenerActivityExecutor.Execute(engine, fileListener, parameters, selectArgs);
						}
					}
					catch (Exception ex)
					{
						string errMsg = "SEQUENCE Background Runtime Service.\nSynchronizing file listeners.\n" +
							"Workflow Id: " + fileListener.Workflow.Id + ".\n" + "Activity Id: " + fileListener.Id + ".\n" + ex.Message;
						DiagnosticUtility.Runtime.TraceErrorData(errMsg);
						DiagnosticUtility.EventLog.LogError(errMsg, ex);
					}
				}
			}
			catch (Exception ex)
			{
				string exceptionMessage = "SEQUENCE Background Runtime Service.\nSynchronizing file listeners.";
				DiagnosticUtility.Runtime.TraceException(exceptionMessage, ex);
				DiagnosticUtility.EventLog.LogError(exceptionMessage, ex);
			}
		}
	}
}
