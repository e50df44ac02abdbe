using System;
using System.Collections.Generic;
using System.ComponentModel;
using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence.Views
{
	/// <summary>
	/// The summary of the current user's inbox (the portal's inbox summary): the user's open
	/// messages and tasks, read through the engine's messages view (IMessageViewService, view type
	/// Inbox), one row per process: WorkflowSpaceId, WorkflowName, Count (the open messages), Unread
	/// (those not read yet) and Overdue (the tasks whose due date has passed); ordered by name unless
	/// the settings say otherwise. A host lists it under sequence.engine/services beside the
	/// messages view.
	/// </summary>
	public class MessagesAggregationViewService : WorkflowEngineService, IMessagesAggregationViewService
	{
		public ViewSettings CreateViewSettings()
		{
			return new ViewSettings();
		}

		public ObjectDataReader GetView(ViewSettings settings)
		{
			var view = Engine.GetServiceWithCheck<IMessageViewService>();
			var messages = view.CreateViewSettings() as MessagesViewSettings ?? new MessagesViewSettings();
			messages.MessageInstanceViewType = MessageInstanceViewType.Inbox;
			messages.MessageInstanceViewItemType = MessageInstanceViewItemType.Inbox;
			messages.PageSize = 0;
			DateTime now = Engine.GetEngineTime();

			List<Dictionary<string, object>> rows;
			using (ObjectDataReader reader = view.GetView(messages))
			{
				rows = ViewRows.PerProcess(reader, (row, record, first) =>
				{
					if (first)
					{
						row["Unread"] = 0;
						row["Overdue"] = 0;
					}
					if (!(record["IsRead"] is bool && (bool)record["IsRead"]))
						row["Unread"] = (int)row["Unread"] + 1;
					if (record["DueDate"] is DateTime && (DateTime)record["DueDate"] < now)
						row["Overdue"] = (int)row["Overdue"] + 1;
				});
			}

			return ViewRows.Page(rows, settings, "WorkflowName", ListSortDirection.Ascending);
		}
	}
}
