// The service contracts of the hot operations web services that the services
// implement (the team member's contract, ITeamMemberTasksService, is the pattern): every
// operation is a JSON call, lists take POST and the toolbar and columns GET; the second GetData
// of a contract and the parameterless GetColumns get their own operation names, as WCF asks.
using System;
using System.Collections.Generic;
using System.IO;
using System.ServiceModel;
using System.ServiceModel.Web;
using SelleZo.Sequence.Flowtime.Services;
using SelleZo.Sequence.Flowtime.Services.Views;
using SelleZo.Sequence.ServiceModel.Security;
using SelleZo.Sequence.UI.Commands;
using CommandResult = SelleZo.Sequence.Flowtime.Services.CommandResult;

namespace SelleZo.Sequence.HotOperations.Services
{
    /// <summary>
    /// Contract for the hot cases grid. Its case operations identify cases by long ids, passed
    /// alongside a solutionId and an opsManagerGroupId.
    /// </summary>
    [ServiceContract]
    public interface IHotCasesService : IGridService
    {
        /// <summary>
        /// With WrappedRequest, the JSON body is an object whose members are named after the
        /// parameters. Here the body must be {"request": {...}}, not the request object on its own.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [XsrfTokenOperationBehavior]
        ViewResponse GetData(HotCasesViewRequest request);

        /// <summary>
        /// With no UriTemplate, its address is the operation name GetDataByTeam. Its body wraps a
        /// HotCasesByTeamViewRequest under "request".
        /// </summary>
        [OperationContract(Name = "GetDataByTeam")]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [XsrfTokenOperationBehavior]
        ViewResponse GetData(HotCasesByTeamViewRequest request);

        /// <summary>
        /// The body carries both members, as {"columnName": ..., "request": {...}}. The reply is a
        /// JSON array of untyped values.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [XsrfTokenOperationBehavior]
        List<object> GetColumnValues(string columnName, HotCasesViewRequest request);

        /// <summary>
        /// As a GET with no UriTemplate, id comes from the query string, as GetToolBar?id=...
        /// WrappedResponse puts the reply under "GetToolBarResult".
        /// </summary>
        [OperationContract]
        [WebGet(ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedResponse)]
        [XsrfTokenOperationBehavior]
        new ToolBar GetToolBar(string id);

        /// <summary>
        /// solutionId is read from the query string and must parse as a Guid, or the call fails
        /// before the service runs.
        /// </summary>
        [OperationContract]
        [WebGet(ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedResponse)]
        [XsrfTokenOperationBehavior]
        ViewColumnsCollection GetColumns(Guid solutionId);

        /// <summary>
        /// It takes no arguments, so the GET carries no query.
        /// </summary>
        [OperationContract(Name = "GetAllColumns")]
        [WebGet(ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedResponse)]
        [XsrfTokenOperationBehavior]
        ViewColumnsCollection GetColumns();

        /// <summary>
        /// The body holds a JSON array of TaskAllocation objects under "taskAllocation", with
        /// solutionId and allocateTo as sibling members.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [XsrfTokenOperationBehavior]
        MultipleItemsCommandResult ReallocateTasks(Guid solutionId, IEnumerable<TaskAllocation> taskAllocation, int allocateTo);

        /// <summary>
        /// Case ids arrive as a JSON array of numbers under "cases", read as longs, beside
        /// solutionId, opsManagerGroupId and allocateTo.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [XsrfTokenOperationBehavior]
        MultipleItemsCommandResult ReallocateCases(Guid solutionId, int opsManagerGroupId, IEnumerable<long> cases, int allocateTo);

        /// <summary>
        /// Takes the same solutionId, group and case list as ReallocateCases, plus a string-keyed
        /// dictionary. Its values are typed object, so their .NET types depend on the JSON
        /// deserializer.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [XsrfTokenOperationBehavior]
        MultipleItemsCommandResult ChangeProperties(Guid solutionId, int opsManagerGroupId, IEnumerable<long> cases, Dictionary<string, object> properties);

        /// <summary>
        /// Takes the same parameters as ChangeProperties, without the dictionary.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [XsrfTokenOperationBehavior]
        MultipleItemsCommandResult MarkCasesAsImportant(Guid solutionId, int opsManagerGroupId, IEnumerable<long> cases);

        /// <summary>
        /// Takes the same parameters as MarkCasesAsImportant; only the operation name differs.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [XsrfTokenOperationBehavior]
        MultipleItemsCommandResult UnMarkCasesAsImportant(Guid solutionId, int opsManagerGroupId, IEnumerable<long> cases);

        /// <summary>
        /// Takes the request body as a raw Stream and returns a Stream, so WCF does not map JSON to
        /// typed parameters. It is the only operation here with a UriTemplate, which places it at
        /// export/excel.
        /// </summary>
        [OperationContract]
        [WebInvoke(UriTemplate = "export/excel?solutionId={solutionId}", Method = "POST", ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        Stream ExportToExcel(Stream data);
    }

    /// <summary>
    /// Contract for the aggregated hot cases grid. Alongside case-list operations it has "All"
    /// variants that take the view request and a list of cases to ignore instead of the case ids.
    /// </summary>
    [ServiceContract]
    public interface IAggregatedHotCasesService : IGridService
    {
        /// <summary>
        /// There is only one GetData here, so it keeps its method name as its operation name and
        /// address.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [XsrfTokenOperationBehavior]
        ViewResponse GetData(HotCasesViewRequest request);

        /// <summary>
        /// Takes the same HotCasesViewRequest type as GetData in this contract.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [XsrfTokenOperationBehavior]
        List<object> GetColumnValues(string columnName, HotCasesViewRequest request);

        /// <summary>
        /// A GET with id in the query string, with the reply under "GetToolBarResult".
        /// </summary>
        [OperationContract]
        [WebGet(ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedResponse)]
        [XsrfTokenOperationBehavior]
        new ToolBar GetToolBar(string id);

        /// <summary>
        /// A GET with solutionId as a query parameter.
        /// </summary>
        [OperationContract]
        [WebGet(ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedResponse)]
        [XsrfTokenOperationBehavior]
        ViewColumnsCollection GetColumns(Guid solutionId);

        /// <summary>
        /// No solutionId reaches the service, so what it returns cannot depend on one.
        /// </summary>
        [OperationContract(Name = "GetAllColumns")]
        [WebGet(ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedResponse)]
        [XsrfTokenOperationBehavior]
        ViewColumnsCollection GetColumns();

        /// <summary>
        /// Has the same parameters as ReallocateTasks in IHotCasesService, so one client call shape
        /// works against either service.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [XsrfTokenOperationBehavior]
        MultipleItemsCommandResult ReallocateTasks(Guid solutionId, IEnumerable<TaskAllocation> taskAllocation, int allocateTo);

        /// <summary>
        /// Reallocates by an explicit list of case ids; ReallocateAllCases takes the view request
        /// instead.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [XsrfTokenOperationBehavior]
        MultipleItemsCommandResult ReallocateCases(Guid solutionId, int opsManagerGroupId, IEnumerable<long> cases, int allocateTo);

        /// <summary>
        /// The body carries a HotCasesViewRequest under "request" and a long array under
        /// "ignoreCases". There is no separate solutionId or opsManagerGroupId parameter.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [XsrfTokenOperationBehavior]
        MultipleItemsCommandResult ReallocateAllCases(HotCasesViewRequest request, IEnumerable<long> ignoreCases, int allocateTo);

        /// <summary>
        /// The case-list form of the property change; ChangeAllCasesProperties takes the view
        /// request instead.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [XsrfTokenOperationBehavior]
        MultipleItemsCommandResult ChangeProperties(Guid solutionId, int opsManagerGroupId, IEnumerable<long> cases, Dictionary<string, object> properties);

        /// <summary>
        /// Uses the same body pattern as ReallocateAllCases, with the string-keyed properties
        /// dictionary in place of allocateTo.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [XsrfTokenOperationBehavior]
        MultipleItemsCommandResult ChangeAllCasesProperties(HotCasesViewRequest request, IEnumerable<long> ignoreCases, Dictionary<string, object> properties);

        /// <summary>
        /// The case-list form; MarkAllCasesAsImportant takes the view request instead.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [XsrfTokenOperationBehavior]
        MultipleItemsCommandResult MarkCasesAsImportant(Guid solutionId, int opsManagerGroupId, IEnumerable<long> cases);

        /// <summary>
        /// Takes only "request" and "ignoreCases", with no solutionId or opsManagerGroupId
        /// parameter.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [XsrfTokenOperationBehavior]
        MultipleItemsCommandResult MarkAllCasesAsImportant(HotCasesViewRequest request, IEnumerable<long> ignoreCases);

        /// <summary>
        /// Takes the same parameters as MarkCasesAsImportant.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [XsrfTokenOperationBehavior]
        MultipleItemsCommandResult UnMarkCasesAsImportant(Guid solutionId, int opsManagerGroupId, IEnumerable<long> cases);

        /// <summary>
        /// The body shape is identical to MarkAllCasesAsImportant; only the operation name differs.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [XsrfTokenOperationBehavior]
        MultipleItemsCommandResult UnMarkAllCasesAsImportant(HotCasesViewRequest request, IEnumerable<long> ignoreCases);

        /// <summary>
        /// Raw-stream export at the relative address export/excel of this service's endpoint.
        /// </summary>
        [OperationContract]
        [WebInvoke(UriTemplate = "export/excel?solutionId={solutionId}", Method = "POST", ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        Stream ExportToExcel(Stream data);
    }

    /// <summary>
    /// Contract for the ops manager tasks grid. Its view requests use OpsManagerTasksViewRequest,
    /// and its one reallocation operation returns nothing.
    /// </summary>
    [ServiceContract]
    public interface IOpsManagerTasksService : IGridService
    {
        /// <summary>
        /// The body wraps an OpsManagerTasksViewRequest under "request".
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [XsrfTokenOperationBehavior]
        ViewResponse GetData(OpsManagerTasksViewRequest request);

        /// <summary>
        /// Takes the same OpsManagerTasksViewRequest type as GetData, beside columnName.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [XsrfTokenOperationBehavior]
        List<object> GetColumnValues(string columnName, OpsManagerTasksViewRequest request);

        /// <summary>
        /// A GET with id read from the query string.
        /// </summary>
        [OperationContract]
        [WebGet(ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedResponse)]
        [XsrfTokenOperationBehavior]
        new ToolBar GetToolBar(string id);

        /// <summary>
        /// solutionId comes from the query string and must parse as a Guid.
        /// </summary>
        [OperationContract]
        [WebGet(ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedResponse)]
        [XsrfTokenOperationBehavior]
        ViewColumnsCollection GetColumns(Guid solutionId);

        /// <summary>
        /// A parameterless columns call at its own operation name.
        /// </summary>
        [OperationContract(Name = "GetAllColumns")]
        [WebGet(ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedResponse)]
        [XsrfTokenOperationBehavior]
        ViewColumnsCollection GetColumns();

        /// <summary>
        /// Returns void, so the reply carries no result. Here taskAllocation binds to an array, not
        /// to an IEnumerable as in the hot cases contracts.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [XsrfTokenOperationBehavior]
        void ReallocateTasks(Guid solutionId, TaskAllocation[] taskAllocation, int allocateTo);

        /// <summary>
        /// Raw-stream export at export/excel.
        /// </summary>
        [OperationContract]
        [WebInvoke(UriTemplate = "export/excel?solutionId={solutionId}", Method = "POST", ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        Stream ExportToExcel(Stream data);
    }

    /// <summary>
    /// Contract for the aggregated ops manager tasks grid. It differs from IOpsManagerTasksService
    /// only in ReallocateTasks, which identifies tasks by long id and returns a
    /// MultipleItemsCommandResult.
    /// </summary>
    [ServiceContract]
    public interface IOpsManagerAggregatedTasksService : IGridService
    {
        /// <summary>
        /// Takes the same OpsManagerTasksViewRequest type as the non-aggregated contract's GetData.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [XsrfTokenOperationBehavior]
        ViewResponse GetData(OpsManagerTasksViewRequest request);

        /// <summary>
        /// The body is {"columnName": ..., "request": {...}}, with an OpsManagerTasksViewRequest.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [XsrfTokenOperationBehavior]
        List<object> GetColumnValues(string columnName, OpsManagerTasksViewRequest request);

        /// <summary>
        /// A GET with id in the query string, with the reply under "GetToolBarResult".
        /// </summary>
        [OperationContract]
        [WebGet(ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedResponse)]
        [XsrfTokenOperationBehavior]
        new ToolBar GetToolBar(string id);

        /// <summary>
        /// A GET with solutionId read from the query string as a Guid.
        /// </summary>
        [OperationContract]
        [WebGet(ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedResponse)]
        [XsrfTokenOperationBehavior]
        ViewColumnsCollection GetColumns(Guid solutionId);

        /// <summary>
        /// A parameterless columns call.
        /// </summary>
        [OperationContract(Name = "GetAllColumns")]
        [WebGet(ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedResponse)]
        [XsrfTokenOperationBehavior]
        ViewColumnsCollection GetColumns();

        /// <summary>
        /// Tasks arrive as a JSON array of numbers under "tasks", read as longs rather than
        /// TaskAllocation objects.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [XsrfTokenOperationBehavior]
        MultipleItemsCommandResult ReallocateTasks(Guid solutionId, IEnumerable<long> tasks, int allocateTo);

        /// <summary>
        /// Raw-stream export at export/excel.
        /// </summary>
        [OperationContract]
        [WebInvoke(UriTemplate = "export/excel?solutionId={solutionId}", Method = "POST", ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        Stream ExportToExcel(Stream data);
    }

    /// <summary>
    /// Contract for the team leader tasks grid. Its task operations take CaseTask objects with an
    /// int groupId rather than bare long ids.
    /// </summary>
    [ServiceContract]
    public interface ITeamLeaderTasksService : IGridService
    {
        /// <summary>
        /// The body wraps a TeamLeaderTasksViewRequest under "request".
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [XsrfTokenOperationBehavior]
        ViewResponse GetData(TeamLeaderTasksViewRequest request);

        /// <summary>
        /// Exposed as GetDataByMemberAndTeam. Its body wraps a
        /// TeamLeaderTasksByMemberAndTeamViewRequest, a different type from the GetData above.
        /// </summary>
        [OperationContract(Name = "GetDataByMemberAndTeam")]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [XsrfTokenOperationBehavior]
        ViewResponse GetData(TeamLeaderTasksByMemberAndTeamViewRequest request);

        /// <summary>
        /// Accepts only the first GetData's request type, TeamLeaderTasksViewRequest, not the
        /// by-member-and-team one.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [XsrfTokenOperationBehavior]
        List<object> GetColumnValues(string columnName, TeamLeaderTasksViewRequest request);

        /// <summary>
        /// A GET with id read from the query string.
        /// </summary>
        [OperationContract]
        [WebGet(ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedResponse)]
        [XsrfTokenOperationBehavior]
        new ToolBar GetToolBar(string id);

        /// <summary>
        /// solutionId is a query parameter parsed as a Guid.
        /// </summary>
        [OperationContract]
        [WebGet(ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedResponse)]
        [XsrfTokenOperationBehavior]
        ViewColumnsCollection GetColumns(Guid solutionId);

        /// <summary>
        /// A parameterless columns call.
        /// </summary>
        [OperationContract(Name = "GetAllColumns")]
        [WebGet(ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedResponse)]
        [XsrfTokenOperationBehavior]
        ViewColumnsCollection GetColumns();

        /// <summary>
        /// caseTasks is a JSON array of CaseTask objects. groupId and userId are ints that sit
        /// beside solutionId in the body.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [XsrfTokenOperationBehavior]
        MultipleItemsCommandResult ReassignTasksToUser(Guid solutionId, int groupId, IEnumerable<CaseTask> caseTasks, int userId);

        /// <summary>
        /// The same body as ReassignTasksToUser, with roleId in place of userId.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [XsrfTokenOperationBehavior]
        MultipleItemsCommandResult ReassignTasksToRole(Guid solutionId, int groupId, IEnumerable<CaseTask> caseTasks, int roleId);

        /// <summary>
        /// The same body as the reassign operations, without a user or role id.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [XsrfTokenOperationBehavior]
        MultipleItemsCommandResult ResetAssignments(Guid solutionId, int groupId, IEnumerable<CaseTask> caseTasks);

        /// <summary>
        /// The only operation here that returns a single CommandResult, which by the using alias is
        /// the Flowtime.Services type. It takes one activity instance id as a long.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [XsrfTokenOperationBehavior]
        CommandResult ReturnActivity(Guid solutionId, long activityInstanceId);

        /// <summary>
        /// The ids arrive as a JSON array under "activityInstancesId", and the reply is a
        /// MultipleItemsCommandResult.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [XsrfTokenOperationBehavior]
        MultipleItemsCommandResult ReturnActivities(Guid solutionId, IEnumerable<long> activityInstancesId);

        /// <summary>
        /// Raw-stream export at export/excel.
        /// </summary>
        [OperationContract]
        [WebInvoke(UriTemplate = "export/excel?solutionId={solutionId}", Method = "POST", ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        Stream ExportToExcel(Stream data);
    }
}
