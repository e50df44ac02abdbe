/*
 * Declares the WCF web contracts of the Flowtime list services: processes, delegators,
 * delegations, user and process instances, and user and group messages. Every operation is a POST.
 * All but ExportToExcel take a wrapped JSON body whose properties are named after the parameters
 * and answer with unwrapped JSON; ExportToExcel passes raw streams with no serializer in between.
 * Each contract lists the same known types, so view responses and menu or command objects can
 * travel where a signature names only a base or object type. The message contracts share one
 * pattern of single, listed and all-form operations for fetch, return, close, read, unread and
 * reminders.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.ServiceModel;
using System.ServiceModel.Web;
using SelleZo.Sequence.Flowtime.Services.Views;
using SelleZo.Sequence.Messaging;
using SelleZo.Sequence.UI.Commands;
using SelleZo.Sequence.Flowtime.Services.Messages;
using SelleZo.Sequence.Flowtime.Services.Processes;
using SelleZo.Sequence.Flowtime.Services.Views.Delegation;
using SelleZo.Sequence.Flowtime.Services.Views.Instances;
using SelleZo.Sequence.Flowtime.Services.Views.Messages;
using SelleZo.Sequence.Flowtime.Services.Views.Processes;

namespace SelleZo.Sequence.Flowtime.Services
{
	/// <summary>
	/// The web contract of ProcessesService: JSON in and out; ExportToExcel takes the list request as the raw
	/// request body and answers with the workbook. Lists answer with the response types their columns
	/// build, and a row's context menu goes out with the rows, so their types are known to the
	/// contract.
	/// </summary>
	[ServiceContract]
	[ServiceKnownType(typeof(BasedColumnsViewResponse))]
	[ServiceKnownType(typeof(ProcessInstancesViewResponse))]
	[ServiceKnownType(typeof(ContextMenu))]
	[ServiceKnownType(typeof(ToolBarItem))]
	[ServiceKnownType(typeof(InvokeCommand))]
	[ServiceKnownType(typeof(OpenDialogCommand))]
	[ServiceKnownType(typeof(OpenWindowCommand))]
	[ServiceKnownType(typeof(JavaScriptCommand))]
	public interface IProcessesService
	{
		/// <summary>
		/// The body wraps the ProcessesViewRequest under the key request. A ViewResponse subtype is
		/// serialized only if it is among the contract's known types, and its JSON then carries a
		/// type hint.
		/// </summary>
		[OperationContract]
		[WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
		ViewResponse GetData(ProcessesViewRequest request);

		/// <summary>
		/// Parameterless, so the wrapped body carries no properties; the columns come back as plain
		/// JSON.
		/// </summary>
		[OperationContract]
		[WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
		ViewColumnsCollection GetColumns();

		/// <summary>
		/// Answers with a JSON array of CategoryItem.
		/// </summary>
		[OperationContract]
		[WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
		CategoryItem[] GetCategories();

		/// <summary>
		/// Bare with Stream on both sides: the request body arrives unparsed, so the implementation
		/// reads the list request itself, and the returned stream is written as the response body
		/// unchanged. RequestFormat and ResponseFormat do not apply here.
		/// </summary>
		[OperationContract]
		[WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.Bare)]
		Stream ExportToExcel(Stream data);

		/// <summary>
		/// Two parameters, so the body object needs the keys workflowId and variablesValues. The
		/// dictionary values are typed object, so their JSON depends on their runtime types. The
		/// result is a bare JSON number.
		/// </summary>
		[OperationContract]
		[WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
		long StartWorkflow(Guid workflowId, Dictionary<string, object> variablesValues);
	}

	/// <summary>
	/// The web contract of DelegatorsService: JSON in and out; ExportToExcel takes the list request as the raw
	/// request body and answers with the workbook. Lists answer with the response types their columns
	/// build, and a row's context menu goes out with the rows, so their types are known to the
	/// contract.
	/// </summary>
	[ServiceContract]
	[ServiceKnownType(typeof(BasedColumnsViewResponse))]
	[ServiceKnownType(typeof(ProcessInstancesViewResponse))]
	[ServiceKnownType(typeof(ContextMenu))]
	[ServiceKnownType(typeof(ToolBarItem))]
	[ServiceKnownType(typeof(InvokeCommand))]
	[ServiceKnownType(typeof(OpenDialogCommand))]
	[ServiceKnownType(typeof(OpenWindowCommand))]
	[ServiceKnownType(typeof(JavaScriptCommand))]
	public interface IDelegatorsService
	{
		/// <summary>
		/// Takes the general ListViewRequest rather than a request type of its own, wrapped under
		/// the key request.
		/// </summary>
		[OperationContract]
		[WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
		ViewResponse GetData(ListViewRequest request);

		/// <summary>
		/// Same parameterless column read as the other contracts.
		/// </summary>
		[OperationContract]
		[WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
		ViewColumnsCollection GetColumns();

		/// <summary>
		/// The body holds userId only; void, so a successful call returns no body.
		/// </summary>
		[OperationContract]
		[WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
		void LogOn(int userId);

		/// <summary>
		/// No parameters and no result.
		/// </summary>
		[OperationContract]
		[WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
		void LogOff();

		/// <summary>
		/// Raw stream in and out, like every ExportToExcel in this file.
		/// </summary>
		[OperationContract]
		[WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.Bare)]
		Stream ExportToExcel(Stream data);
	}

	/// <summary>
	/// The web contract of DelegationService: JSON in and out; ExportToExcel takes the list request as the raw
	/// request body and answers with the workbook. Lists answer with the response types their columns
	/// build, and a row's context menu goes out with the rows, so their types are known to the
	/// contract.
	/// </summary>
	[ServiceContract]
	[ServiceKnownType(typeof(BasedColumnsViewResponse))]
	[ServiceKnownType(typeof(ProcessInstancesViewResponse))]
	[ServiceKnownType(typeof(ContextMenu))]
	[ServiceKnownType(typeof(ToolBarItem))]
	[ServiceKnownType(typeof(InvokeCommand))]
	[ServiceKnownType(typeof(OpenDialogCommand))]
	[ServiceKnownType(typeof(OpenWindowCommand))]
	[ServiceKnownType(typeof(JavaScriptCommand))]
	public interface IDelegationService
	{
		/// <summary>
		/// Wrapped under request, typed DelegationViewRequest.
		/// </summary>
		[OperationContract]
		[WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
		ViewResponse GetData(DelegationViewRequest request);

		[OperationContract]
		[WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
		ViewColumnsCollection GetColumns();

		/// <summary>
		/// The delegation id travels under the key delegationId; void, with no response body.
		/// </summary>
		[OperationContract]
		[WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
		void EndDelegation(int delegationId);

		/// <summary>
		/// Stream export with no JSON formatting applied.
		/// </summary>
		[OperationContract]
		[WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.Bare)]
		Stream ExportToExcel(Stream data);
	}

	/// <summary>
	/// The web contract of UserInstancesService: JSON in and out; ExportToExcel takes the list request as the raw
	/// request body and answers with the workbook. Lists answer with the response types their columns
	/// build, and a row's context menu goes out with the rows, so their types are known to the
	/// contract.
	/// </summary>
	[ServiceContract]
	[ServiceKnownType(typeof(BasedColumnsViewResponse))]
	[ServiceKnownType(typeof(ProcessInstancesViewResponse))]
	[ServiceKnownType(typeof(ContextMenu))]
	[ServiceKnownType(typeof(ToolBarItem))]
	[ServiceKnownType(typeof(InvokeCommand))]
	[ServiceKnownType(typeof(OpenDialogCommand))]
	[ServiceKnownType(typeof(OpenWindowCommand))]
	[ServiceKnownType(typeof(JavaScriptCommand))]
	public interface IUserInstancesService
	{
		/// <summary>
		/// Wrapped under request as InstancesViewRequest.
		/// </summary>
		[OperationContract]
		[WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
		ViewResponse GetData(InstancesViewRequest request);

		/// <summary>
		/// Needs both columnName and request in the body; the answer is a list of object whose
		/// elements serialize by their runtime types.
		/// </summary>
		[OperationContract]
		[WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
		List<object> GetColumnValues(string columnName, InstancesViewRequest request);

		/// <summary>
		/// Both aggregated reads take no parameters and answer with ViewResponse, so their subtypes
		/// also rely on the known-type list.
		/// </summary>
		[OperationContract]
		[WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
		ViewResponse GetAggregatedData();

		[OperationContract]
		[WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
		ViewResponse GetAggregatedDataByOwner();

		/// <summary>
		/// Column read without a request, unlike GetColumnValues above.
		/// </summary>
		[OperationContract]
		[WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
		ViewColumnsCollection GetColumns();

		/// <summary>
		/// Single-instance command: the id goes under workflowInstanceId, and the answer is a
		/// CommandResult.
		/// </summary>
		[OperationContract]
		[WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
		CommandResult Delete(long workflowInstanceId);

		/// <summary>
		/// Same wire shape as Delete: one long id in, one CommandResult out.
		/// </summary>
		[OperationContract]
		[WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
		CommandResult Abort(long workflowInstanceId);

		/// <summary>
		/// Stream export with no JSON formatting applied.
		/// </summary>
		[OperationContract]
		[WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.Bare)]
		Stream ExportToExcel(Stream data);
	}

	/// <summary>
	/// The web contract of ProcessInstancesService: JSON in and out; ExportToExcel takes the list request as the raw
	/// request body and answers with the workbook. Lists answer with the response types their columns
	/// build, and a row's context menu goes out with the rows, so their types are known to the
	/// contract.
	/// </summary>
	[ServiceContract]
	[ServiceKnownType(typeof(BasedColumnsViewResponse))]
	[ServiceKnownType(typeof(ProcessInstancesViewResponse))]
	[ServiceKnownType(typeof(ContextMenu))]
	[ServiceKnownType(typeof(ToolBarItem))]
	[ServiceKnownType(typeof(InvokeCommand))]
	[ServiceKnownType(typeof(OpenDialogCommand))]
	[ServiceKnownType(typeof(OpenWindowCommand))]
	[ServiceKnownType(typeof(JavaScriptCommand))]
	public interface IProcessInstancesService
	{
		/// <summary>
		/// Wrapped under request as ProcessInstancesViewRequest.
		/// </summary>
		[OperationContract]
		[WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
		ViewResponse GetData(ProcessInstancesViewRequest request);

		/// <summary>
		/// Needs columnName and request; the values come back as a list of object.
		/// </summary>
		[OperationContract]
		[WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
		List<object> GetColumnValues(string columnName, ProcessInstancesViewRequest request);

		/// <summary>
		/// Scoped by workspace: workflowSpaceId is a GUID sent as a JSON string, and the answer is
		/// an array of ViewField.
		/// </summary>
		[OperationContract]
		[WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
		ViewField[] GetQuickSearchFields(Guid workflowSpaceId);

		/// <summary>
		/// Unlike the other contracts, the column read takes a workspace id, so the body must carry
		/// workflowSpaceId.
		/// </summary>
		[OperationContract]
		[WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
		ViewColumnsCollection GetColumns(Guid workflowSpaceId);

		/// <summary>
		/// Id under workflowInstanceId; answers with a CommandResult.
		/// </summary>
		[OperationContract]
		[WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
		CommandResult Delete(long workflowInstanceId);

		/// <summary>
		/// Same single-id shape as Delete.
		/// </summary>
		[OperationContract]
		[WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
		CommandResult Abort(long workflowInstanceId);

		/// <summary>
		/// Answers with a bare JSON string.
		/// </summary>
		[OperationContract]
		[WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
		string GetWorkspaceName(Guid workflowSpaceId);

		/// <summary>
		/// Answers with JSON true or false.
		/// </summary>
		[OperationContract]
		[WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
		bool CanStartWorkflow(Guid workflowSpaceId);

		/// <summary>
		/// Stream export with no JSON formatting applied.
		/// </summary>
		[OperationContract]
		[WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.Bare)]
		Stream ExportToExcel(Stream data);
	}

	/// <summary>
	/// The web contract of UserMessagesService: JSON in and out; ExportToExcel takes the list request as the raw
	/// request body and answers with the workbook. Lists answer with the response types their columns
	/// build, and a row's context menu goes out with the rows, so their types are known to the
	/// contract.
	/// </summary>
	[ServiceContract]
	[ServiceKnownType(typeof(BasedColumnsViewResponse))]
	[ServiceKnownType(typeof(ProcessInstancesViewResponse))]
	[ServiceKnownType(typeof(ContextMenu))]
	[ServiceKnownType(typeof(ToolBarItem))]
	[ServiceKnownType(typeof(InvokeCommand))]
	[ServiceKnownType(typeof(OpenDialogCommand))]
	[ServiceKnownType(typeof(OpenWindowCommand))]
	[ServiceKnownType(typeof(JavaScriptCommand))]
	public interface IUserMessagesService
	{
		/// <summary>
		/// Wrapped under request as MessagesViewRequest, the request type the all-form operations
		/// below also take.
		/// </summary>
		[OperationContract]
		[WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
		ViewResponse GetData(MessagesViewRequest request);

		/// <summary>
		/// Parameterless aggregated read.
		/// </summary>
		[OperationContract]
		[WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
		ViewResponse GetAggregatedData();

		/// <summary>
		/// Needs columnName and request; the answer is a list of object values.
		/// </summary>
		[OperationContract]
		[WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
		List<object> GetColumnValues(string columnName, MessagesViewRequest request);

		/// <summary>
		/// The toolbar id is a string under the key id; the answer is a ToolBar.
		/// </summary>
		[OperationContract]
		[WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
		ToolBar GetToolBar(string id);

		[OperationContract]
		[WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
		ViewColumnsCollection GetColumns();

		/// <summary>
		/// Stream export with no JSON formatting applied.
		/// </summary>
		[OperationContract]
		[WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.Bare)]
		Stream ExportToExcel(Stream data);

		/// <summary>
		/// Single form: one id under messageInstanceId, and one CommandResult back.
		/// </summary>
		[OperationContract]
		[WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
		CommandResult FetchMessage(long messageInstanceId);

		/// <summary>
		/// List form: the ids go as a JSON array under messagesInstanceId, and a
		/// MultipleItemsCommandResult comes back for the batch.
		/// </summary>
		[OperationContract]
		[WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
		MultipleItemsCommandResult FetchMessages(IEnumerable<long> messagesInstanceId);

		/// <summary>
		/// All form: takes the view request plus an id array under ignoreMessages rather than ids
		/// to act on; both keys go in the body.
		/// </summary>
		[OperationContract]
		[WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
		MultipleItemsCommandResult FetchAllMessages(MessagesViewRequest request, IEnumerable<long> ignoreMessages);

		/// <summary>
		/// Return operations repeat the single, list and all shapes of the fetch operations above.
		/// </summary>
		[OperationContract]
		[WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
		CommandResult ReturnMessage(long messageInstanceId);

		[OperationContract]
		[WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
		MultipleItemsCommandResult ReturnMessages(IEnumerable<long> messagesInstanceId);

		[OperationContract]
		[WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
		MultipleItemsCommandResult ReturnAllMessages(MessagesViewRequest request, IEnumerable<long> ignoreMessages);

		/// <summary>
		/// Close operations follow the same three shapes.
		/// </summary>
		[OperationContract]
		[WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
		CommandResult MoveMessageToClose(long messageInstanceId);

		[OperationContract]
		[WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
		MultipleItemsCommandResult MoveMessagesToClose(IEnumerable<long> messagesInstanceId);

		[OperationContract]
		[WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
		MultipleItemsCommandResult MoveAllMessagesToClose(MessagesViewRequest request, IEnumerable<long> ignoreMessages);

		/// <summary>
		/// Read and unread marks follow the same three shapes, each with its own single, list and
		/// all operation.
		/// </summary>
		[OperationContract]
		[WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
		CommandResult MarkMessageAsRead(long messageInstanceId);

		[OperationContract]
		[WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
		MultipleItemsCommandResult MarkMessagesAsRead(IEnumerable<long> messagesInstanceId);

		[OperationContract]
		[WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
		MultipleItemsCommandResult MarkAllMessagesAsRead(MessagesViewRequest request, IEnumerable<long> ignoreMessages);

		[OperationContract]
		[WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
		CommandResult MarkMessageAsUnread(long messageInstanceId);

		[OperationContract]
		[WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
		MultipleItemsCommandResult MarkMessagesAsUnread(IEnumerable<long> messagesInstanceId);

		[OperationContract]
		[WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
		MultipleItemsCommandResult MarkAllMessagesAsUnread(MessagesViewRequest request, IEnumerable<long> ignoreMessages);

		/// <summary>
		/// Three keys: taskInstanceId, reminderDate in the serializer's JSON date form, and mode,
		/// an enum that travels as its number; void.
		/// </summary>
		[OperationContract]
		[WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
		void AddOrUpdateReminder(long taskInstanceId, DateTime reminderDate, TaskReminderMode mode);

		/// <summary>
		/// Keyed by taskInstanceId; unlike AddOrUpdateReminder, it answers with a CommandResult.
		/// </summary>
		[OperationContract]
		[WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
		CommandResult DeleteReminder(long taskInstanceId);

		/// <summary>
		/// List form; its parameter is named messagesInstanceId although the single form takes task
		/// ids.
		/// </summary>
		[OperationContract]
		[WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
		MultipleItemsCommandResult DeleteReminders(IEnumerable<long> messagesInstanceId);

		/// <summary>
		/// All form: a view request plus ids to ignore.
		/// </summary>
		[OperationContract]
		[WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
		MultipleItemsCommandResult DeleteAllReminders(MessagesViewRequest request, IEnumerable<long> ignoreMessages);

		/// <summary>
		/// One message id in, a TaskReminderData object out.
		/// </summary>
		[OperationContract]
		[WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
		TaskReminderData GetReminderData(long messageInstanceId);

		/// <summary>
		/// Takes reminderTaskInstanceId and answers with a bare JSON number.
		/// </summary>
		[OperationContract]
		[WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
		long GetOriginalTaskIdByReminder(long reminderTaskInstanceId);
	}

	/// <summary>
	/// The web contract of GroupMessagesService: JSON in and out; ExportToExcel takes the list request as the raw
	/// request body and answers with the workbook. Lists answer with the response types their columns
	/// build, and a row's context menu goes out with the rows, so their types are known to the
	/// contract.
	/// </summary>
	[ServiceContract]
	[ServiceKnownType(typeof(BasedColumnsViewResponse))]
	[ServiceKnownType(typeof(ProcessInstancesViewResponse))]
	[ServiceKnownType(typeof(ContextMenu))]
	[ServiceKnownType(typeof(ToolBarItem))]
	[ServiceKnownType(typeof(InvokeCommand))]
	[ServiceKnownType(typeof(OpenDialogCommand))]
	[ServiceKnownType(typeof(OpenWindowCommand))]
	[ServiceKnownType(typeof(JavaScriptCommand))]
	public interface IGroupMessagesService
	{
		/// <summary>
		/// Same shape as the user messages contract, but every list and all-form operation takes
		/// GroupMessagesViewRequest, and there is no aggregated read or toolbar.
		/// </summary>
		[OperationContract]
		[WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
		ViewResponse GetData(GroupMessagesViewRequest request);

		/// <summary>
		/// Needs columnName and request; the answer is a list of object values.
		/// </summary>
		[OperationContract]
		[WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
		List<object> GetColumnValues(string columnName, GroupMessagesViewRequest request);

		[OperationContract]
		[WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
		ViewColumnsCollection GetColumns();

		/// <summary>
		/// Stream export with no JSON formatting applied.
		/// </summary>
		[OperationContract]
		[WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.Bare)]
		Stream ExportToExcel(Stream data);

		/// <summary>
		/// Single form: one id in, one CommandResult out.
		/// </summary>
		[OperationContract]
		[WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
		CommandResult FetchMessage(long messageInstanceId);

		/// <summary>
		/// List form over a JSON id array.
		/// </summary>
		[OperationContract]
		[WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
		MultipleItemsCommandResult FetchMessages(IEnumerable<long> messagesInstanceId);

		/// <summary>
		/// All form: the group view request plus the ids under ignoreMessages.
		/// </summary>
		[OperationContract]
		[WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
		MultipleItemsCommandResult FetchAllMessages(GroupMessagesViewRequest request, IEnumerable<long> ignoreMessages);

		/// <summary>
		/// The return operations follow the same three shapes.
		/// </summary>
		[OperationContract]
		[WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
		CommandResult ReturnMessage(long messageInstanceId);

		[OperationContract]
		[WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
		MultipleItemsCommandResult ReturnMessages(IEnumerable<long> messagesInstanceId);

		[OperationContract]
		[WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
		MultipleItemsCommandResult ReturnAllMessages(GroupMessagesViewRequest request, IEnumerable<long> ignoreMessages);

		/// <summary>
		/// The close operations follow the same three shapes.
		/// </summary>
		[OperationContract]
		[WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
		CommandResult MoveMessageToClose(long messageInstanceId);

		[OperationContract]
		[WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
		MultipleItemsCommandResult MoveMessagesToClose(IEnumerable<long> messagesInstanceId);

		[OperationContract]
		[WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
		MultipleItemsCommandResult MoveAllMessagesToClose(GroupMessagesViewRequest request, IEnumerable<long> ignoreMessages);

		/// <summary>
		/// Read and unread marks follow the same three shapes.
		/// </summary>
		[OperationContract]
		[WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
		CommandResult MarkMessageAsRead(long messageInstanceId);

		[OperationContract]
		[WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
		MultipleItemsCommandResult MarkMessagesAsRead(IEnumerable<long> messagesInstanceId);

		[OperationContract]
		[WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
		MultipleItemsCommandResult MarkAllMessagesAsRead(GroupMessagesViewRequest request, IEnumerable<long> ignoreMessages);

		[OperationContract]
		[WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
		CommandResult MarkMessageAsUnread(long messageInstanceId);

		[OperationContract]
		[WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
		MultipleItemsCommandResult MarkMessagesAsUnread(IEnumerable<long> messagesInstanceId);

		[OperationContract]
		[WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
		MultipleItemsCommandResult MarkAllMessagesAsUnread(GroupMessagesViewRequest request, IEnumerable<long> ignoreMessages);

		/// <summary>
		/// Same three keys and void result as the user messages reminder.
		/// </summary>
		[OperationContract]
		[WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
		void AddOrUpdateReminder(long taskInstanceId, DateTime reminderDate, TaskReminderMode mode);

		/// <summary>
		/// Single reminder delete keyed by taskInstanceId.
		/// </summary>
		[OperationContract]
		[WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
		CommandResult DeleteReminder(long taskInstanceId);

		[OperationContract]
		[WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
		MultipleItemsCommandResult DeleteReminders(IEnumerable<long> messagesInstanceId);

		/// <summary>
		/// All form of the reminder delete, taking the group view request.
		/// </summary>
		[OperationContract]
		[WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
		MultipleItemsCommandResult DeleteAllReminders(GroupMessagesViewRequest request, IEnumerable<long> ignoreMessages);

		/// <summary>
		/// One message id in, a TaskReminderData object out.
		/// </summary>
		[OperationContract]
		[WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
		TaskReminderData GetReminderData(long messageInstanceId);

		/// <summary>
		/// Reminder task id in, a bare JSON number out.
		/// </summary>
		[OperationContract]
		[WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
		long GetOriginalTaskIdByReminder(long reminderTaskInstanceId);
	}

}
