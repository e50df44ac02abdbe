/*
 * Exposes administration operations for the studio as SOAP and script-callable web methods, each
 * resolving its services from the shared workflow engine on every call. The constructor first sets
 * the globalization context from the signed-in user's culture, and later resource lookups and
 * chart month names use that context. Tree and dashboard methods check design-time permissions,
 * page through categories, workspaces and solutions, and delete or rename them. Chart methods run
 * a named stored procedure through the monitoring service and reshape its Result/resultRow XML
 * into anonymous objects for JSON. Most methods trace or log a failure before rethrowing it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Web.Script.Services;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml.Linq;
using System.Xml.Serialization;
using SelleZo.Sequence.Administration;
using SelleZo.Sequence.Administration.ActiveDirectory;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Diagnostics;
using SelleZo.Sequence.Globalization;
using SelleZo.Sequence.Monitoring;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Security.AccessControl;
using SelleZo.Sequence.Studio.Resources;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.Web;

namespace SelleZo.Sequence.Studio.Administration
{
    /// <summary>
    /// WebService with administration methods.
    /// </summary>
    [WebService(Namespace = "http://workflow.example/sequence/2012/09/administration")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [ScriptService]
    public class AdministrationService : WebService
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AdministrationService"/> class.
        /// </summary>
        public AdministrationService()
        {
            // Runs on every request because a web service instance is created per call; with no
            // signed-in user the context is left unset.
            var user = AuthenticatedUser;
            if (user != null)
            {
                // Only the three supported cultures pass through; any other, for example fr-FR,
                // falls back to en-GB, and the same culture is passed as both arguments.
                var culture = user.OriginalUserInfo.Culture;
                if (culture.Name != "he-IL" && culture.Name != "en-GB" && culture.Name != "en-US")
                    culture = GlobalizationInfo.CreateCulture("en-GB");
                GlobalizationContext.Create(culture, culture);
            }
        }


        #region Properties

        /// <summary>
        /// Resolved each time from the HTTP module's engine, so every property below looks up its
        /// service again on each access.
        /// </summary>
        private IWorkflowEngine Engine => WorkflowEngineHttpModule.Engine;

        private IAdministrationService AdminService => Engine.GetService<IAdministrationService>();

        private IWorkflowDefinitionService WorkflowDefinitionService => Engine.GetService<IWorkflowDefinitionService>();

        /// <summary>
        /// Calls GetCurrentUser on each read; GetCategoryItems and GetSolutionItems read it again
        /// for every row when computing PId.
        /// </summary>
        private AuthenticatedUser AuthenticatedUser => Engine.GetCurrentUser();
        #endregion
        #region Workspace Tree Node


        [WebMethod(EnableSession = true)]
        public void SetActiveWorkflow(System.Guid workflowId)
        {
            // An unknown workflow id makes the method return without doing anything or reporting
            // it.
            var designService = (IWorkflowDesignService)Engine.GetService(typeof(IWorkflowDesignService));
            Workflow workflow;
            if (designService.TryGetWorkflow(workflowId, out workflow))
            {
                try
                {
                    // The edit context is opened on the workflow's space rather than on the
                    // workflow, because the active workflow is a property of the space; disposing
                    // the context ends the edit whether or not it was submitted.
                    using (var context = designService.RequestEditContext(workflow.Space))
                    {
                        var space = (WorkflowSpace)context.RootWorkflowElement;
                        space.SetAsActiveWorkflow(workflowId);
                        // Validate runs before SubmitChanges so an invalid space is rejected
                        // before anything is saved.
                        context.Validate();
                        context.SubmitChanges();
                    }
                }
                catch (System.ComponentModel.Design.CheckoutException ex)
                {
                    // The checkout case is caught first because it is more specific; both handlers
                    // log the original exception and rethrow a plain Exception whose message is a
                    // resource text formatted with the workflow name.
                    DiagnosticUtility.EventLog.LogError(ex.Message, ex);
                    throw new Exception(string.Format(RsAlerts.ExSetActiveWorkflowCheckOutError, (workflow != null ? workflow.Name : string.Empty)));
                }
                catch (Exception ex)
                {
                    DiagnosticUtility.EventLog.LogError(ex.Message, ex);
                    throw new Exception(string.Format(RsAlerts.ExSetActiveWorkflowGeneralError, (workflow != null ? workflow.Name : string.Empty)));
                }
            }
        }

        [WebMethod(EnableSession = true)]
        public object CheckAccess(Guid workflowSpaceId, string action, bool hideDisabledItem, string nodeValue, int itemIndex)
        {
            var workflowSpace = WorkflowDefinitionService.GetWorkflowSpace(workflowSpaceId);
            // access is 2 when the action is permitted; otherwise it is 1 if disabled items are to
            // be shown, and 0 if they are hidden. Example: denied with hideDisabledItem true gives
            // Convert.ToInt32(false) = 0.
            var access = Engine.GetServiceWithCheck<IWorkflowDesignService>().CheckDesignTimePermissions(
                workflowSpace,
                AuthorizedActionQualifiedName.Get(action, "SelleZo.Sequence.WorkflowDesignTime"))
                ? 2 : Convert.ToInt32(!hideDisabledItem);
            // nodeValue and itemIndex are returned unchanged so the caller can match the answer to
            // the menu item it asked about.
            return new { workflowSpaceId, nodeValue, itemIndex, access, authMode = workflowSpace.Authorization.AuthorizationMode.ToString() };
        }

        /// <summary>
        /// Serves as both request and response for the batch CheckAccess; action and
        /// hideDisabledItem are only read from the request and are not copied into the results. The
        /// lower-case property names are the JSON and SOAP field names the caller exchanges.
        /// </summary>
        [Serializable]
        public class MenuItem
        {
            public Guid workflowSpaceId { get; set; }
            public string action { get; set; }
            public bool hideDisabledItem { get; set; }
            public string nodeValue { get; set; }
            public int itemIndex { get; set; }
            public int access { get; set; }
            public string authMode { get; set; }
        }

        /// <summary>
        /// MessageName gives this overload its own operation name, since ASMX web methods need
        /// distinct message names when they share a method name.
        /// </summary>
        [WebMethod(EnableSession = true, MessageName = "CheckAccessMenuItems")]
        public MenuItem[] CheckAccess(Guid workflowSpaceId, MenuItem[] menuItems)
        {
            var workflowSpace = WorkflowDefinitionService.GetWorkflowSpace(workflowSpaceId);
            var accessResult = new List<MenuItem>();
            // Results come back in the same order as the input, one per item; an empty array gives
            // an empty result. The permission rule is the same 2/1/0 mapping as the single-item
            // CheckAccess.
            foreach (var menuItem in menuItems)
            {
                var access = Engine.GetServiceWithCheck<IWorkflowDesignService>().CheckDesignTimePermissions(
                workflowSpace,
                AuthorizedActionQualifiedName.Get(menuItem.action, "SelleZo.Sequence.WorkflowDesignTime"))
                ? 2 : Convert.ToInt32(!menuItem.hideDisabledItem);

                accessResult.Add(new MenuItem()
                {
                    workflowSpaceId = workflowSpaceId,
                    nodeValue = menuItem.nodeValue,
                    itemIndex = menuItem.itemIndex,
                    access = access,
                    authMode = workflowSpace.Authorization.AuthorizationMode.ToString()
                });
            }

            var accessOutput = accessResult.ToArray();

            return accessOutput;
        }

        [WebMethod(EnableSession = true)]
        public Guid GetActiveWorkflow(Guid spaceId)
        {
            var designService = Engine.GetService<IWorkflowDesignService>();
            WorkflowSpace space;
            // Returns Guid.Empty when the space id is unknown.
            if (designService.TryGetWorkflowSpace(spaceId, out space))
            {
                return space.ActiveWorkflow.Id;
            }
            return Guid.Empty;
        }

        #endregion

        #region Charts

        [WebMethod(EnableSession = true)]
        [ScriptMethod(ResponseFormat = ResponseFormat.Json)]
        public object GetOpenInstanceByIntervalData(Guid WorkflowSpaceId)
        {
            // TWFGUID carries the workflow space id into the stored procedure; the Solution
            // variants below reach this method through the solution's master workflow space.
            ParameterList queryParams = new ParameterList();
            queryParams.Add("TWFGUID", DbType.Guid, WorkflowSpaceId);

            // CalculateDataBySP returns an XML node whose OuterXml has a Result root with
            // resultRow children, which the shaping helpers expect.
            var chartData = Engine.GetService<IMonitoringService>().CalculateDataBySP("spCharts_GetOpenInstancesByInterval", queryParams);

            return GetSingleSeriesChartData(chartData.OuterXml);
        }

        [WebMethod(EnableSession = true)]
        [ScriptMethod(ResponseFormat = ResponseFormat.Json)]
        public object GetOpenCasesByIntervalData(Guid solutionId)
        {
            Solution solution;
            // Returns null if the solution is missing, has no master workflow, or the master
            // workflow has no Workflow; the same three checks guard the other Solution chart
            // methods.
            if (Engine.GetService<IWorkflowDefinitionService>().TryGetSolution(solutionId, out solution) &&
                solution.MasterWorkflow != null &&
                solution.MasterWorkflow.Workflow != null)
            {
                return GetOpenInstanceByIntervalData(solution.MasterWorkflow.Workflow.Space.Id);
            }
            return null;
        }


        [WebMethod(EnableSession = true)]
        [ScriptMethod(ResponseFormat = ResponseFormat.Json)]
        public object GetWorkflowInstancesPerMonthData(Guid WorkflowSpaceId)
        {
            ParameterList queryParams = new ParameterList();
            queryParams.Add("TWFGUID", DbType.Guid, WorkflowSpaceId);

            var chartData = Engine.GetService<IMonitoringService>().CalculateDataBySP("spCharts_WorkflowInstancesPerMonth", queryParams);

            return GetMultiSeriesChartData(chartData.OuterXml);
        }

        [WebMethod(EnableSession = true)]
        [ScriptMethod(ResponseFormat = ResponseFormat.Json)]
        public object GetSolutionCasesPerMonthData(Guid solutionId)
        {
            Solution solution;
            if (Engine.GetService<IWorkflowDefinitionService>().TryGetSolution(solutionId, out solution) &&
                solution.MasterWorkflow != null &&
                solution.MasterWorkflow.Workflow != null
                )
            {
                return GetWorkflowInstancesPerMonthData(solution.MasterWorkflow.Workflow.Space.Id);
            }
            return null;
        }

        [WebMethod(EnableSession = true)]
        [ScriptMethod(ResponseFormat = ResponseFormat.Json)]
        public string GetWorkflowSpaceDurationData(Guid WorkflowSpaceId)
        {
            ParameterList queryParams = new ParameterList();
            queryParams.Add("TWFGUID", DbType.Guid, WorkflowSpaceId);

            var chartData = Engine.GetService<IMonitoringService>().CalculateDataBySP("spCharts_WorkflowSpaceDuration", queryParams);

            // Returns only the first value of the first result row, or an empty string when there
            // are no rows.
            return GetAngularValue(chartData.OuterXml);
        }


        [WebMethod(EnableSession = true)]
        [ScriptMethod(ResponseFormat = ResponseFormat.Json)]
        public string GetSolutionDurationData(Guid solutionId)
        {
            Solution solution;
            if (Engine.GetService<IWorkflowDefinitionService>().TryGetSolution(solutionId, out solution) &&
                solution.MasterWorkflow != null &&
                solution.MasterWorkflow.Workflow != null
                ) 
            {
                return GetWorkflowSpaceDurationData(solution.MasterWorkflow.Workflow.Space.Id);
            }

            return null;
        }


        [WebMethod(EnableSession = true)]
        [ScriptMethod(ResponseFormat = ResponseFormat.Json)]
        public string GetWorkflowVersionDurationData(Guid WorkflowId)
        {
            ParameterList queryParams = new ParameterList();
            // The version-level procedures take WorkflowTemplateId, so these methods expect a
            // workflow id, not a workflow space id.
            queryParams.Add("WorkflowTemplateId", DbType.Guid, WorkflowId);

            var chartData = Engine.GetService<IMonitoringService>().CalculateDataBySP("spCharts_WorkflowVersionDuration", queryParams);

            return GetAngularValue(chartData.OuterXml);
        }

        [WebMethod(EnableSession = true)]
        [ScriptMethod(ResponseFormat = ResponseFormat.Json)]
        public object GetWorkflowVersionInstancesPerMonthData(Guid WorkflowId)
        {
            ParameterList queryParams = new ParameterList();
            queryParams.Add("WorkflowTemplateId", DbType.Guid, WorkflowId);

            var chartData = Engine.GetService<IMonitoringService>().CalculateDataBySP("spCharts_WorkflowVersionInstancesPerMonth", queryParams);

            return GetMultiSeriesChartData(chartData.OuterXml);
        }

        [WebMethod(EnableSession = true)]
        [ScriptMethod(ResponseFormat = ResponseFormat.Json)]
        public object GetWorkflowVersionTaskDurationData(Guid WorkflowId)
        {
            ParameterList queryParams = new ParameterList();
            queryParams.Add("WorkflowTemplateId", DbType.Guid, WorkflowId);

            // Each result row gives one label and value pair.
            var chartData = Engine.GetService<IMonitoringService>().CalculateDataBySP("spCharts_WorkflowVersionTaskDuration", queryParams);

            return GetSingleSeriesChartData(chartData.OuterXml);
        }
        #endregion

        #region DashBoard

        [WebMethod(EnableSession = true)]
        [ScriptMethod(ResponseFormat = ResponseFormat.Json)]
        public List<HierarchyItem> GetCategoryItems(Guid categoryId, Guid categoryTypeId, int startIndex, int pageSize, string filter)
        {
             // LoadDataTable decides which query fills this table; the loop then maps each row to
             // a HierarchyItem.
             var table = new DataTable();
             var items = new List<HierarchyItem>();
            try
            {
                LoadDataTable(table, categoryId, categoryTypeId, startIndex, pageSize, filter);

                var query = table.AsEnumerable();
                
                foreach (var drItem in query)
                {
                    // fldType 1 marks a category row; every other value is handled as a workflow
                    // space.
                    int fldType = drItem.Field<int>("fldType");

                    var item = new HierarchyItem
                    {
                        Name = drItem.Field<string>("fldName"),
                        Id = drItem.Field<Guid>("Id"),
                        UpdatedAt = drItem.Field<DateTime?>("fldUpdatedAt")==null ? string.Empty : drItem.Field<DateTime?>("fldUpdatedAt").Value.ToString("g"),
                        CreatedAt = drItem.Field<DateTime?>("fldCreatedAt")==null ? string.Empty : drItem.Field<DateTime?>("fldCreatedAt").Value.ToString("g"), 
                        Creator = drItem.Field<string>("fldCreatedBy")??string.Empty,
                        CanSelected = false == (categoryId == Guid.Empty && categoryTypeId == Cm.CategoryNodeTypeId || categoryTypeId == Cm.RootWorkspaceNodeTypeId && fldType == 2),
                        CanDeleted = false == (categoryId == Guid.Empty && categoryTypeId == Cm.CategoryNodeTypeId || categoryTypeId == Cm.RootWorkspaceNodeTypeId && fldType == 2),
                        IconCss = fldType == 1 ? "category-item-icon" : "workspace-item-icon",
                        PId = AuthenticatedUser.IsAdministrator ? 2 : AuthenticatedUser.IsDeveloper ? 1 : 0,
                    };

                    // DeleteMultipleCategories later reads ItemType back from these attributes to
                    // choose which delete to call.
                    item.Attributes.Add("ItemType", fldType);
                    item.Attributes.Add("parentCategoryId", categoryId);

                    if (fldType == 1)
                    {
                        item.Attributes.Add("CategoryType", Cm.CategoryNodeTypeId);
                        item.Attributes.Add("CategoryId", item.Id);
                    }
                    else
                    {
                        // Each workspace row costs one space lookup to add the active workflow id,
                        // the space id and the authorization mode.
                        WorkflowSpace ws = WorkflowDefinitionService.GetWorkflowSpace(item.Id);
                        item.Attributes.Add("ActiveWorkflowId", ws.ActiveWorkflow.Id);
                        item.Attributes.Add("WorkflowSpaceId", ws.Id);
                        item.Attributes.Add("WorkflowSpaceAuthMode", ws.Authorization.AuthorizationMode.ToString());
                    }

                    items.Add(item);
                }
            }
            catch (Exception ex)
            {
                DiagnosticUtility.Designtime.TraceErrorData(ex);
                throw ex;
            }
            return items;
        }


        [WebMethod(EnableSession = true)]
        [ScriptMethod(ResponseFormat = ResponseFormat.Json)]
        public List<HierarchyItem> GetSolutionItems(int startIndex, int pageSize, string filter)
        {
            var table = new DataTable();

            var items = new List<HierarchyItem>();


            // Paging and filter are passed through to GetSolutions. The reader is disposed when
            // the loop ends, including when an exception occurs.
            using (IDataReader reader = AdminService.GetSolutions(startIndex, pageSize, filter))
            {
                while (reader.Read())
                {
                    var item = new HierarchyItem
                    {
                        Name = reader.Get<string>("fldName"),
                        Id = reader.Get<Guid>("fldGuid"),
                        UpdatedAt = reader.Get<DateTime>("fldUpdatedAt").ToString("g"),
                        CreatedAt = reader.Get<DateTime>("fldCreatedAt").ToString("g"),
                        Creator = reader.Get<string>("fldCreatedBy"),
                        IconCss = "solution-item-icon",
                        CanDeleted = true,
                        CanSelected = true,
                        PId = AuthenticatedUser.IsAdministrator ? 2 : AuthenticatedUser.IsDeveloper ? 1 : 0
                    };

                    items.Add(item);
                }
            }

            return items;
        }

        [WebMethod(EnableSession = true)]
        public void DeleteSolution(Guid id)
        {
            try
            {
                Solution solution = null;
                // A solution id that is not found is ignored, and the call returns normally.
                if (WorkflowDefinitionService.TryGetSolution(id, out solution))
                {
                    var engine = Engine;
                    var designService = engine.GetService<IWorkflowDesignService>();
                    // Deletion goes through the design service, not the administration service
                    // used for categories.
                    designService.DeleteSolution(solution);
                }
               
            }
            catch (Exception ex)
            {
                DiagnosticUtility.Designtime.TraceErrorData(ex);
                throw ex;
            }
        }

        [WebMethod(EnableSession = true)]
        public void DeleteCategory(Guid id)
        {
            try
            {
                // The category id is passed straight through; what removal includes is decided by
                // the administration service.
                AdminService.DeleteCategory(id);
            }
            catch (Exception ex)
            {
                DiagnosticUtility.Designtime.TraceErrorData(ex);
                throw ex;
            }

        }

        [WebMethod(EnableSession = true)]
        public void DeleteWorkflowSpaceFromCategory(Guid id, Guid categoryId)
        {
            try
            {
                // Both the workflow space id and the category id are passed, so only this
                // category's link to the space is targeted.
                AdminService.DeleteWorkflowSpaceFromCategory(id, categoryId);
            }
            catch (Exception ex)
            {
                DiagnosticUtility.Designtime.TraceErrorData(ex);
                throw ex;
            }
        }

        [WebMethod(EnableSession = true)]
        public void ChangeCategoryName(string categoryName, Guid categoryId)
        {
            try
            {
                // The web method takes the name first, but UpdateCategory takes the id first; keep
                // this order if either signature changes.
                AdminService.UpdateCategory(categoryId, categoryName);
            }
            catch (Exception ex)
            {
                DiagnosticUtility.Designtime.TraceErrorEvent(ex.ToString());
                throw ex;
            }
        }

        [WebMethod(EnableSession = true)]
        public void ChangeSolutionName(string solutionName, Guid solutionId)
        {
            try
            {
                Solution solution = null;
                // A missing solution is ignored. The rename is not checked for uniqueness here;
                // CheckSolutionNameExists provides that test separately.
                if (WorkflowDefinitionService.TryGetSolution(solutionId, out solution))
                {
                    var designService = Engine.GetService<IWorkflowDesignService>();
                    // As in SetActiveWorkflow, the change is made through an edit context and
                    // validated before being submitted.
                    using (var context = designService.RequestEditContext(solution))
                    {
                        ((Solution)context.RootWorkflowElement).Name = solutionName;
                        context.Validate();
                        context.SubmitChanges();
                    }


                }
            }
            catch (Exception ex)
            {
                DiagnosticUtility.Designtime.TraceErrorEvent(ex.ToString());
                throw ex;
            }
        }

        [WebMethod(EnableSession = true)]
        public void DeleteMultipleCategories(HierarchyItem[] items, Guid categoryId)
        {
            try
            {
                // Items are processed in order. Items whose ItemType does not parse as an integer
                // are skipped; a missing ItemType key throws KeyNotFoundException. The first
                // failure ends the loop, is traced, and is not passed back, so later items stay
                // untouched.
                foreach (var item in items)
                {
                    int itemType;
                    if (int.TryParse(item.Attributes["ItemType"].ToString(), out itemType))
                    {
                        // 1 deletes the category itself; any other type only removes the workspace
                        // from the given categoryId.
                        if (itemType == 1)
                            DeleteCategory(item.Id);
                        else
                            DeleteWorkflowSpaceFromCategory(item.Id, categoryId);
                    }
                }
            }
            catch (Exception ex)
            {
                DiagnosticUtility.Designtime.TraceErrorEvent(ex.ToString());
            }
        }

        [WebMethod(EnableSession = true)]
        public void DeleteMultipleSolutions(List<Guid> solutions)
        {
            try
            {
                // As with categories, a failure stops the loop at that id and the call still
                // returns normally.
                foreach (var id in solutions)
                {
                    DeleteSolution(id);
                }
            }
            catch (Exception ex)
            {
                DiagnosticUtility.Designtime.TraceErrorEvent(ex.ToString());
            }
        }

        [WebMethod(EnableSession = true)]
        public bool CheckSolutionNameExists(Guid solutionId, string solutionName)
        {
            // The solution being checked is excluded, so keeping its current name returns false.
            var solutions = WorkflowElementHelper.DefinitionService.Solutions.Where(s => s.Id != solutionId);
            // Comparison ignores case under the invariant culture, so "Orders" and "ORDERS" count
            // as the same name.
            return solutions.Any(s => string.Equals(s.Name, solutionName, StringComparison.InvariantCultureIgnoreCase));
        }

        #endregion


        #region Helpers Methods


        /// <summary>
        /// Fills the given table in place. Paging and filter go through to the administration
        /// service, and results are scoped to the current user's id.
        /// </summary>
        private void LoadDataTable(DataTable table, Guid categoryId, Guid categoryTypeId, int startIndex, int pageSize, string filter)
        {
            try
            {
                // The top-level category view, meaning an empty id with the category node type,
                // lists the whole dashboard; any other node lists the subtree under categoryId.
                if (categoryId == Guid.Empty && categoryTypeId == Cm.CategoryNodeTypeId)
                {
                    using (IDataReader reader = AdminService.GetAllWorkflowsDashboard(AuthenticatedUser.UserId, startIndex, pageSize, filter))
                        table.Load(reader);
                }
                else
                {
                    using (IDataReader reader = AdminService.GetCategorySubTree(AuthenticatedUser.UserId, categoryId, startIndex, pageSize, filter))
                        table.Load(reader);
                }
            }
            catch (Exception ex)
            {
                // Do nothing
            }
        }

        private string GetAngularValue(string xml)
        {
            // The string is read through XmlReaderUtil's reader rather than loaded directly.
            using (var chartData = new StringReader(xml))
            using (var chartDataReader = XmlReaderUtil.CreateSafeXmlReader(chartData))
            {
                var document = XDocument.Load(chartDataReader);

                // Takes the first resultRow under the Result root. Example:
                // <Result><resultRow><X>42</X></resultRow></Result> returns "42". A missing Result
                // root throws NullReferenceException.
                var xElement = document.Element("Result").Elements("resultRow").FirstOrDefault();

                if (xElement != null && xElement.Elements().FirstOrDefault() != null)
                {

                    // Value is the element's concatenated text, and no resource or month
                    // translation is applied, unlike GetChartValue.
                    return xElement.Elements().FirstOrDefault().Value;
                }
            }

            return string.Empty;
        }

        private object GetSingleSeriesChartData(string xml)
        {
            XDocument document = null;

            using (var chartData = new StringReader(xml))
            using (var chartDataReader = XmlReaderUtil.CreateSafeXmlReader(chartData))
            { 
                // The document is fully loaded before the readers are disposed, so the lazy
                // queries below can still run when the result is serialized.
                document = XDocument.Load(chartDataReader);
            }

            var rows = document.Element("Result").Elements("resultRow");


            // Column 0 becomes label and column 1 becomes value; extra columns are ignored. The
            // query is lazy, so a row with fewer than two children throws
            // ArgumentOutOfRangeException only when the result is enumerated.
            var shape = rows.Select(r => new
            {
                label = GetChartValue(r.Elements().ElementAt(0)),
                value = GetChartValue(r.Elements().ElementAt(1))
            });
            return shape;
        }

        private object GetMultiSeriesChartData(string xml)
        {
            XDocument document = null;

            using (var chartData = new StringReader(xml))
            using (var chartDataReader = XmlReaderUtil.CreateSafeXmlReader(chartData))
            {
                document = XDocument.Load(chartDataReader);
            }
            
            var rows = document.Element("Result").Elements("resultRow");

// ReSharper disable PossibleMultipleEnumeration
            var dataSets = rows.Select(r => GetChartValue(r.Elements().ElementAt(0))).Distinct().Select(ds => new { name = ds });
            // Column 1 is the facet, and column 2 of every row with that facet gives the values in
            // document order. Example: rows (A,1,3), (B,1,5), (A,2,4) give dataSets [A,B], facet 1
            // with [3,5] and facet 2 with [4]. Values line up with dataSets only by position.
            var fds = rows.Select(r => GetChartValue(r.Elements().ElementAt(1))).Distinct().Select(fd => new
            {
                id = fd,
                data = rows.Where(r => GetChartValue(r.Elements().ElementAt(1)) == fd).Select(r => r.Elements().ElementAt(2)).Select(d => new
                {
                    value = GetChartValue(d)
                })
            });

            // All parts stay lazy, so rows are enumerated again for each facet when the result is
            // serialized.
            var shape = new
            {
                dataSets = dataSets,
                facetDataSets = fds
            };
            return shape;
// ReSharper restore PossibleMultipleEnumeration
        }

        private string GetChartValue(XElement element)
        {
            int monthAbb;
            // Only an element named Month, in any case, with an integer value is turned into a
            // month name.
            if (string.Equals(element.Name.ToString(), "Month", StringComparison.OrdinalIgnoreCase) && int.TryParse(element.Value, out monthAbb))
            {
                // Uses the globalization context set in the constructor. Example: 3 gives "Mar"
                // under en-GB. Values outside 1 to 13 throw ArgumentOutOfRangeException.
                return GlobalizationInfo.Current.Culture.DateTimeFormat.GetAbbreviatedMonthName(monthAbb);
            }

            // Any other value is used as an RsText resource key and falls back to the raw text
            // when no resource exists.
            return RsText.ResourceManager.GetString(element.Value) ?? element.Value;
        }

        #endregion

        #region Active Directory Service


        /// <summary>
        /// Carries the directory synchronization status as preformatted strings for the script
        /// client. Null dates become empty strings; the other values are stored as given.
        /// </summary>
        public class ActiveDirectoryServiceStatusOnClient
        {
            public ActiveDirectoryServiceStatusOnClient(string state, string stateLabel, string lastSyncStartDate, string lastSyncEndDate, string lastSyncEndDateLabel)
            {
                State = state;
                StateLabel = stateLabel;
                LastSyncStartDate = lastSyncStartDate ?? string.Empty;
                LastSyncEndDate = lastSyncEndDate ?? string.Empty;
                LastSyncEndDateLabel = lastSyncEndDateLabel;
            }

            public string State { get; private set; }
            public string StateLabel { get; private set; }
            public string LastSyncStartDate { get; private set; }
            public string LastSyncEndDate { get; private set; }
            public string LastSyncEndDateLabel { get; private set; }
        }

        [WebMethod(EnableSession = true)]
        [ScriptMethod(ResponseFormat = ResponseFormat.Json)]
        public ActiveDirectoryServiceStatusOnClient GetADSSStatus()
        {
            var service = Engine.GetService<IActiveDirectoryAdministrationService>();

            // BaseUtcOffset is the zone's standard offset without any daylight-saving adjustment,
            // so both dates are shifted by that fixed offset.
            var currentUserTimeZone = AuthenticatedUser.CurrentUserInfo.TimeZone.BaseUtcOffset;

            // The state enum's name is used as a resource key for the displayed state text.
            var taskState = service.GetState();

            var result = new ActiveDirectoryServiceStatusOnClient(
                RsText.ResourceManager.GetString(taskState.State.ToString()),
                RsText.Status, 
                taskState.LastSyncStartDate != null ? taskState.LastSyncStartDate.Value.ToOffset(currentUserTimeZone).ToString("MMM dd, yyyy, hh:mm tt") : null,
                taskState.LastSyncEndDate != null ? taskState.LastSyncEndDate.Value.ToOffset(currentUserTimeZone).ToString("MMM dd, yyyy, hh:mm tt") : null,
                RsText.LastADSSSync);

            return result;
        }

        #endregion

        /// <summary>
        /// One row in the dashboard and solution lists. Id and Name start as Guid.Empty and an
        /// empty string, and the remaining values are filled by GetCategoryItems or
        /// GetSolutionItems.
        /// </summary>
        [Serializable]
        public class HierarchyItem
        {
            public HierarchyItem()
            {
                this.Id = Guid.Empty;
                this.Name = "";
            }

            public Guid Id { get; set; }
            public string Name { get; set; }
            public string UpdatedAt { get; set; }
            public string CreatedAt { get; set; }
            public string Creator { get; set; }
            private Dictionary<string, object> attributes;

            /// <summary>
            /// XmlSerializer cannot handle Dictionary, so it skips this property. The getter
            /// creates an empty dictionary on first read, so callers can add to it without a null
            /// check; the setter may still assign null.
            /// </summary>
            [XmlIgnore]
            public Dictionary<string, object> Attributes
            {
                get
                {
                    if (this.attributes == null)
                    {
                        this.attributes = new Dictionary<string, object>();
                    }

                    return this.attributes;
                }
                set
                {
                    this.attributes = value;
                }
            }

            public bool CanDeleted { get; set; }
            public bool CanSelected { get; set; }
            public string IconCss { get; set; }
            /// <summary>
            /// Copies the caller's role level: 2 for administrator, 1 for developer, 0 for everyone
            /// else.
            /// </summary>
            public int PId { get; set; }
        }
    }
}
