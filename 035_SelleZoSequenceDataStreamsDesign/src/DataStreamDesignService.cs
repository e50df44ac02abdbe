/*
 * Serves the visual designer's WCF JSON endpoints for a data stream held in a designer session.
 * Read endpoints build a configuration for the request and wrap the session's data stream, with a
 * design-time authorization policy, in a DataStreamDescriptor. They then pass the request to that
 * descriptor's request handler and return its content serialized to JSON; any status other than
 * 200 becomes a WebFaultException. Edit endpoints first check the caller's permissions, then fetch
 * the designer session by data stream id and change its in-memory dashboards, tiles and visuals;
 * within this class only SaveDashboardSuite calls session.Save. Removing and duplicating a whole
 * suite go through IDataStreamDesignService with the id parsed as a Guid. The constructor builds a
 * globalization context from request headers, and Dispose releases it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.ServiceModel;
using System.ServiceModel.Activation;
using System.ServiceModel.Web;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using Newtonsoft.Json;
using SelleZo.Sequence.DataStreams.Contracts;
using SelleZo.Sequence.DataStreams.Design.Contracts;
using SelleZo.Sequence.DataStreams.Design.Model;
using SelleZo.Sequence.DataStreams.Design.Runtime;
using SelleZo.Sequence.DataStreams.Design.Utils;
using SelleZo.Sequence.DataStreams.Runtime;
using SelleZo.Sequence.DataStreams.Serialization;
using SelleZo.Sequence.Globalization;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.ServiceModel;
using SelleZo.Sequence.ServiceModel.Security;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.DataStreams.Design
{
    /// <summary>
    /// Offers WCF services for data stream designer module.
    /// Provides endpoints to procure data for visualizing data streams inside the Visual Designer.
    /// </summary>
    [ServiceContract]
    [AspNetCompatibilityRequirements(RequirementsMode = AspNetCompatibilityRequirementsMode.Required)]
    public class DataStreamDesignService : IDisposable
    {
        /// <summary>
        /// Set as the outgoing content type by every endpoint that writes to
        /// WebOperationContext.Current.OutgoingResponse.
        /// </summary>
        private readonly string jsonContentType = "application/json; charset=utf-8";

        #region Constructors

        /// <summary>
        /// Initializes <see cref="DataStreamDesignService"/>.
        /// </summary>
        public DataStreamDesignService()
        {
            // Relies on HttpContext.Current, which the required ASP.NET compatibility mode
            // supplies; a missing header gives null, and that null is passed to
            // GlobalizationContext.Create.
            string uiCulture = HttpContext.Current.Request.Headers["uiculture"];
            string culture = HttpContext.Current.Request.Headers["culture"];

            // Held in globalizationContext until Dispose releases it.
            globalizationContext = GlobalizationContext.Create(culture, uiCulture);
        }

        #endregion

        #region Service functions

        /// <summary>
        /// Returns data from data stream represented by the <see cref="DataStream.Id"/> for an instance of <see cref="DataView"/>
        /// represented by the <see cref="DataRequest.DataViewName"/>.
        /// </summary>
        /// <param name="dataStreamId">The <see cref="DataStream.Id"/>.</param>
        /// <param name="request">The request object.</param>
        [OperationContract(Name = "GetData")]
        [WebInvoke(UriTemplate = "data?dataStreamId={dataStreamId}",
            RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        [XsrfTokenOperationBehavior]
        public async Task<Stream> GetDataAsync(string dataStreamId, DataRequest request)
        {
            WebOperationContext.Current.OutgoingResponse.ContentType = jsonContentType;

            // The handler comes from the designer session keyed by dataStreamId; if there is no
            // session, the descriptor is built with a null data stream, and the handler decides
            // what to return.
            var requestHandler = GetRequestHandler(dataStreamId, request);

            var tokenSource = new CancellationTokenSource();
            var response = await requestHandler.ProcessRequestAsync(request, tokenSource.Token);

            // Every status other than 200 is rethrown as a fault with the same code, for example
            // 404 becomes WebFaultException(NotFound), and the response content is dropped.
            if (response.Status != (int)HttpStatusCode.OK)
            {
                throw new WebFaultException((HttpStatusCode)response.Status);
            }

            // The content object is serialized by CreateResponse into a MemoryStream that is
            // rewound to the start.
            return CreateResponse(response.Content);
        }

        /// <summary>
        /// Returns a data stream dashboard represented by the <see cref="DataStream.Id"/> and <see cref="DashboardRequest.DashboardName"/>.
        /// </summary>
        /// <param name="dataStreamId">The <see cref="DataStream.Id"/>.</param>
        /// <param name="request">The request object.</param>
        [OperationContract(Name = "GetDashboard")]
        [WebInvoke(UriTemplate = "dashboards?dataStreamId={dataStreamId}",
            RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        [XsrfTokenOperationBehavior]
        public async Task<Stream> GetDashboardLayoutAsync(string dataStreamId, DashboardRequest request)
        {
            WebOperationContext.Current.OutgoingResponse.ContentType = jsonContentType;

            // Same pipeline as GetDataAsync; only the request type differs.
            var requestHandler = GetRequestHandler(dataStreamId, request);

            var tokenSource = new CancellationTokenSource();
            var response = await requestHandler.ProcessRequestAsync(request, tokenSource.Token);

            if (response.Status != (int)HttpStatusCode.OK)
            {
                throw new WebFaultException((HttpStatusCode)response.Status);
            }

            return CreateResponse(response.Content);
        }

        /// <summary>
        /// Returns a data stream dashboard tile represented by the <see cref="DashboardTileRequest.TileId"/>
        /// which resides in the dashboard represented by the <see cref="DashboardTileRequest.DashboardName"/>
        /// of a data stream reprsented by the <see cref="DataStream.Id"/>.
        /// </summary>
        /// <param name="dataStreamId">The <see cref="DataStream.Id"/>.</param>
        /// <param name="request">The request object.</param>
        [OperationContract(Name = "GetDashboardTile")]
        [WebInvoke(UriTemplate = "dashboards/tile?dataStreamId={dataStreamId}",
            RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        [XsrfTokenOperationBehavior]
        public async Task<Stream> GetDashboardTileAsync(string dataStreamId, DashboardTileRequest request)
        {
            WebOperationContext.Current.OutgoingResponse.ContentType = jsonContentType;

            // Same pipeline as GetDataAsync; AddTile also calls this method to return the tile it
            // has just created.
            var requestHandler = GetRequestHandler(dataStreamId, request);

            var tokenSource = new CancellationTokenSource();
            var response = await requestHandler.ProcessRequestAsync(request, tokenSource.Token);

            if (response.Status != (int)HttpStatusCode.OK)
            {
                throw new WebFaultException((HttpStatusCode)response.Status);
            }

            return CreateResponse(response.Content);
        }

        /// <summary>
        /// Destroys an existing designer session.
        /// </summary>
        /// <param name="dataStreamId">Unique identifier (<see cref="DataStream.Id"/>) of the data stream get instance (session key).</param>
        [OperationContract(Name = "DestroySession")]
        [WebInvoke(UriTemplate = "designer/destroy?dataStreamId={dataStreamId}",
            ResponseFormat = WebMessageFormat.Json)]
        [XsrfTokenOperationBehavior]
        public void DestroySession(string dataStreamId)
        {
            WebOperationContext.Current.OutgoingResponse.ContentType = jsonContentType;

            // Checked before the session is touched, so a caller without rights gets 403 even for
            // an unknown session.
            ValidatePermissions();

            DesigntimeService.RemoveDesignerSession(dataStreamId);
        }

        /// <summary>
        /// Adds a dashboard to a data stream.
        /// </summary>
        /// <param name="dataStreamId">Unique identifier (<see cref="DataStream.Id"/>) of the data stream.</param>
        [OperationContract(Name = "AddDashboard")]
        [WebInvoke(UriTemplate = "designer/adddashboard?dataStreamId={dataStreamId}",
            ResponseFormat = WebMessageFormat.Json)]
        [XsrfTokenOperationBehavior]
        public AddDashboardResponse AddDashboard(string dataStreamId)
        {
            WebOperationContext.Current.OutgoingResponse.ContentType = jsonContentType;

            ValidatePermissions();

            // A missing session gives 400 here, and in every other edit endpoint that reads a
            // session.
            var session = DesigntimeService.GetDesignerSession(dataStreamId);

            if (session == null)
            {
                throw new WebFaultException(HttpStatusCode.BadRequest);
            }

            var dataStream = session.DataStream;

            // The name is produced by DataStreamDesignUtil from the session's data stream, before
            // the new dashboard is added to its Dashboards.
            var newDashboard = new Dashboard() { Name = DataStreamDesignUtil.GetNewDashboardName(dataStream) };
            dataStream.Dashboards.Add(newDashboard);

            // The returned Id is what RemoveDashboard later takes as dashboardId; the tile
            // endpoints address dashboards by name instead.
            return new AddDashboardResponse() { Id = newDashboard.Id, Name = newDashboard.Name };
        }

        /// <summary>
        /// Removes a dashboard from a data stream.
        /// </summary>
        /// <param name="dataStreamId">Unique identifier (<see cref="DataStream.Id"/>) of the data stream.</param>
        /// <param name="dashboardId">Unique identifier (<see cref="Dashboard.Id"/>) of the dashboard.</param>
        [OperationContract(Name = "RemoveDashboard")]
        [WebInvoke(UriTemplate = "designer/removedashboard?dataStreamId={dataStreamId}&dashboardId={dashboardId}",
            ResponseFormat = WebMessageFormat.Json)]
        [XsrfTokenOperationBehavior]
        public void RemoveDashboard(string dataStreamId, string dashboardId)
        {
            WebOperationContext.Current.OutgoingResponse.ContentType = jsonContentType;

            ValidatePermissions();

            var session = DesigntimeService.GetDesignerSession(dataStreamId);

            if (session == null)
            {
                throw new WebFaultException(HttpStatusCode.BadRequest);
            }

            // The dashboard is looked up by id with the collection's string indexer and removed
            // from the session's data stream only.
            session.DataStream.Dashboards.Remove(session.DataStream.Dashboards[dashboardId]);
        }

        /// <summary>
        /// Adds a tile to a data stream dashboard.
        /// </summary>
        /// <param name="dataStreamId">Unique identifier (<see cref="DataStream.Id"/>) of the data stream.</param>
        /// <param name="dashboardName">Unique identifier (<see cref="Dashboard.Name"/>) of the dashboard.</param>
        /// <param name="addedTile">Object created in the designer holding existing information for new tile.</param>
        [OperationContract(Name = "AddTile")]
        [WebInvoke(UriTemplate = "designer/dashboards/addtile?dataStreamId={dataStreamId}&dashboardName={dashboardName}",
            ResponseFormat = WebMessageFormat.Json)]
        [XsrfTokenOperationBehavior]
        public async Task<Stream> AddTile(string dataStreamId, string dashboardName, Model.Tile addedTile)
        {
            WebOperationContext.Current.OutgoingResponse.ContentType = jsonContentType;

            ValidatePermissions();

            var session = DesigntimeService.GetDesignerSession(dataStreamId);

            if (session == null)
            {
                throw new WebFaultException(HttpStatusCode.BadRequest);
            }

            var dataStream = session.DataStream;

            // A dashboard name not found in the session gives 400.
            var dashboard = dataStream.Dashboards[dashboardName];

            if (dashboard == null)
            {
                throw new WebFaultException(HttpStatusCode.BadRequest);
            }

            Guid visualId = Guid.Empty;

            // addedTile.Type has two meanings: if it parses as a Guid, it is the id of a visual
            // already in the data stream; otherwise it is a visual type name.
            if (GuidUtil.TryParse(addedTile.Type, out visualId))
            {
                // First throws InvalidOperationException when no visual has this id.
                var existingVisual = dataStream.Visuals.First(v => v.Id == visualId);
                // The existing visual's id is passed through; a new visual at the later call gets
                // Guid.Empty instead.
                var existingTile = DataStreamDesignUtil.CreateDashboardVisualTile(dashboard, existingVisual, visualId);
                dashboard.Tiles.Add(existingTile);
                // The response is the rendered tile, produced by the normal GetDashboardTileAsync
                // pipeline for the new tile's id.
                return await GetDashboardTileAsync(dataStreamId, new DashboardTileRequest()
                {
                    DashboardName = dashboardName,
                    TileId = existingTile.Id
                });
            }

            // For example, Type "BarChartVisual" resolves to
            // SelleZo.Sequence.DataStreams.BarChartVisual in the referenced
            // SelleZo.Sequence.DataStreams assembly.
            var visualType = GenerateVisualType(addedTile);

            // The tile is built from the new visual, and the visual is added to the data stream
            // before the tile is added to the dashboard.
            var visual = DataStreamDesignUtil.CreateVisual(dataStream, visualType);
            var tile = DataStreamDesignUtil.CreateDashboardVisualTile(dashboard, visual, Guid.Empty);

            dataStream.Visuals.Add(visual);
            dashboard.Tiles.Add(tile);
            return await GetDashboardTileAsync(dataStreamId, new DashboardTileRequest()
            {
                DashboardName = dashboardName,
                TileId = tile.Id
            });
        }

        /// <summary>
        /// Updates a tile in a data stream dashboard.
        /// </summary>
        /// <param name="dataStreamId">Unique identifier (<see cref="DataStream.Id"/>) of the data stream.</param>
        /// <param name="dashboardName">Unique identifier (<see cref="Dashboard.Name"/>) of the dashboard.</param>
        /// <param name="updatedTile">Object created in the designer holding updated information for the tile.</param>
        [OperationContract(Name = "UpdateTile")]
        [WebInvoke(Method = "POST",
           UriTemplate = "designer/dashboards/updatetile?dataStreamId={dataStreamId}&dashboardName={dashboardName}",
           RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Bare)]
        [XsrfTokenOperationBehavior]
        public void UpdateTile(string dataStreamId, string dashboardName, Model.Tile updatedTile)
        {
            WebOperationContext.Current.OutgoingResponse.ContentType = jsonContentType;

            ValidatePermissions();

            var session = DesigntimeService.GetDesignerSession(dataStreamId);

            // Both the session and the named dashboard must exist, or the request fails with 400.
            if (session == null || session.DataStream.Dashboards[dashboardName] == null)
            {
                throw new WebFaultException(HttpStatusCode.BadRequest);
            }

            var dashboard = session.DataStream.Dashboards[dashboardName];
            // new Guid throws FormatException for an Id that is not in Guid format.
            var tile = dashboard.Tiles[new Guid(updatedTile.Id)];
            // Size is always overwritten; order changes only when Index is supplied.
            tile.SizeX = updatedTile.SizeX;
            tile.SizeY = updatedTile.SizeY;

            // Treats each tile's Order as its position in the sorted list, 0 to n-1 with no gaps,
            // so Skip and Take over the sorted tiles pick exactly the tiles between the old and
            // new positions.
            if (updatedTile.Index.HasValue)
            {
                var oldIndex = tile.Order;
                var newIndex = updatedTile.Index.Value;
                // Moving later: with orders 0..4 and a tile moving from 1 to 3, Skip(2).Take(2)
                // picks orders 2 and 3, which become 1 and 2, and the moved tile takes 3.
                if (oldIndex < newIndex)
                {
                    foreach (var affectedTile in dashboard.Tiles.OrderBy(t => t.Order).Skip(oldIndex + 1)
                        .Take(newIndex - oldIndex))
                    {
                        affectedTile.Order--;
                    }
                }
                else if (oldIndex > newIndex)
                {
                    // Moving earlier: with a tile moving from 3 to 1, Skip(1).Take(2) picks orders
                    // 1 and 2, which become 2 and 3, and the moved tile takes 1.
                    foreach (var affectedTile in dashboard.Tiles.OrderBy(t => t.Order).Skip(newIndex).Take(oldIndex - newIndex))
                    {
                        affectedTile.Order++;
                    }
                }
                // When the indices are equal, neither loop runs and this assignment leaves Order
                // unchanged.
                tile.Order = newIndex;
            }
        }

        /// <summary>
        /// Removes a tile from a data stream dashboard.
        /// </summary>
        /// <param name="dataStreamId">Unique identifier (<see cref="DataStream.Id"/>) of the data stream.</param>
        /// <param name="dashboardName">Unique identifier (<see cref="Dashboard.Name"/>) of the dashboard.</param>
        /// <param name="tileId">Unique identifier (<see cref="Tile.Id"/>) of the tile.</param> 
        [OperationContract(Name = "RemoveTile")]
        [WebInvoke(UriTemplate = "designer/dashboards/removetile?dataStreamId={dataStreamId}&dashboardName={dashboardName}&tileId={tileId}&includeVisual={includeVisual}",
            ResponseFormat = WebMessageFormat.Json)]
        [XsrfTokenOperationBehavior]
        public void RemoveTile(string dataStreamId, string dashboardName, string tileId, bool includeVisual)
        {
            WebOperationContext.Current.OutgoingResponse.ContentType = jsonContentType;

            ValidatePermissions();

            var session = DesigntimeService.GetDesignerSession(dataStreamId);

            if (session == null)
            {
                throw new WebFaultException(HttpStatusCode.BadRequest);
            }

            var dataStream = session.DataStream;

            var dashboard = dataStream.Dashboards[dashboardName];
            var tile = dashboard.Tiles[new Guid(tileId)];
            // The order is read before removal so that later tiles can close the gap.
            var index = tile.Order;

            // For example, with orders 0..3 and the tile at 1 removed, Skip(2) picks orders 2 and
            // 3, which become 1 and 2; the removed tile itself is skipped.
            foreach (var affectedTile in dashboard.Tiles.OrderBy(t => t.Order).Skip(index + 1))
            {
                affectedTile.Order--;
            }

            // Without includeVisual the visual stays in dataStream.Visuals and can be placed again
            // through AddTile by passing its id as the tile Type.
            if (includeVisual)
            {
                // tile.Visual is the key into the data stream's Visuals; the visual's data view is
                // removed with it when one is referenced.
                var tileVisual = dataStream.Visuals[tile.Visual];

                if (tileVisual.DataViewReference?.DataView != null)
                {
                    dataStream.DataViews.Remove(tileVisual.DataViewReference.DataView);
                }

                dataStream.Visuals.Remove(tileVisual);
            }

            // The tile is removed last, after its Order was used to shift the others.
            dashboard.Tiles.Remove(tile);
        }

        /// <summary>
        /// Saves a dashboard suite under the current data stream instance into the repository.
        /// </summary>
        /// <param name="dataStreamId">Unique identifier (<see cref="DataStream.Id"/>) of the data stream.</param>
        [OperationContract(Name = "SaveDashboardSuite")]
        [WebInvoke(UriTemplate = "designer/savedashboardsuite?dataStreamId={dataStreamId}",
            ResponseFormat = WebMessageFormat.Json)]
        [XsrfTokenOperationBehavior]
        public void SaveDashboardSuite(string dataStreamId)
        {
            WebOperationContext.Current.OutgoingResponse.ContentType = jsonContentType;

            ValidatePermissions();

            var session = DesigntimeService.GetDesignerSession(dataStreamId);
            if (session == null)
            {
                throw new WebFaultException(HttpStatusCode.BadRequest);
            }

            // A data stream with no dashboards is not saved and gives 400.
            if (session.DataStream.Dashboards.Count > 0)
            {
                session.Save();
                return;
            }

            throw new WebFaultException(HttpStatusCode.BadRequest);
        }

        /// <summary>
        /// Removes an existing dashboard suite from the repository.
        /// </summary>
        /// <param name="dataStreamId">Unique identifier (<see cref="DataStream.Id"/>) of the data stream.</param>
        [OperationContract(Name = "RemoveDashboardSuite")]
        [WebInvoke(Method = "POST",
            UriTemplate = "designer/removedashboardsuite?dataStreamId={dataStreamId}",
            RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Bare)]
        [XsrfTokenOperationBehavior]
        public void RemoveDashboardSuite(string dataStreamId)
        {
            WebOperationContext.Current.OutgoingResponse.ContentType = jsonContentType;

            ValidatePermissions();

            // Unlike the session endpoints, this one works on the stored data stream through
            // IDataStreamDesignService and needs the id to be a valid Guid.
            var dataStreamKey = Guid.Empty;

            if (!GuidUtil.TryParse(dataStreamId, out dataStreamKey))
            {
                throw new WebFaultException(HttpStatusCode.BadRequest);
            }

            var editService = WorkflowRuntime.Engine.GetService<IDataStreamDesignService>();

            // Any designer session for this id is not touched here.
            var dataStream = editService.GetDataStream(dataStreamKey);
            editService.DeleteDataStream(dataStream);
        }

        /// <summary>
        /// Duplicates a data stream suite under the current data stream instance.
        /// </summary>
        /// <param name="dataStreamId">Unique identifier (<see cref="DataStream.Id"/>) of the data stream.</param>
        [OperationContract(Name = "DuplicateDashboardSuite")]
        [WebInvoke(UriTemplate = "designer/duplicatedashboardsuite?dataStreamId={dataStreamId}",
            RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Bare)]
        [XsrfTokenOperationBehavior]
        public string DuplicateDashboardSuite(string dataStreamId)
        {
            WebOperationContext.Current.OutgoingResponse.ContentType = jsonContentType;

            ValidatePermissions();

            Guid dataStreamKey;

            if (!GuidUtil.TryParse(dataStreamId, out dataStreamKey))
            {
                throw new WebFaultException(HttpStatusCode.BadRequest);
            }

            var editService = WorkflowRuntime.Engine.GetService<IDataStreamDesignService>();

            var dataStream = editService.GetDataStream(dataStreamKey);

            // The string returned by DuplicateDataStream is sent back to the client as the
            // response.
            return editService.DuplicateDataStream(dataStream);
        }

        /// <summary>
        /// Returns a visual designer data stream dashboard represented by the <see cref="DataStream.Id"/>
        /// and <see cref="VisualDesignerDashboardRequest.Visual"/>.
        /// </summary>
        /// <param name="dataStreamId">The <see cref="DataStream.Id"/>.</param>
        /// <param name="request">The request object.</param>
        [OperationContract(Name = "GetVisualDesignerDashboard")]
        [WebInvoke(Method = "POST", UriTemplate = "designer/visual?dataStreamId={dataStreamId}",
           ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json)]
        [XsrfTokenOperationBehavior]
        public async Task<Stream> GetVisualDesignerDashboardLayoutAsync(string dataStreamId, VisualDesignerDashboardRequest request)
        {
            // These two endpoints check for a null WebOperationContext before using it.
            if (WebOperationContext.Current != null)
            {
                WebOperationContext.Current.OutgoingRequest.ContentType = jsonContentType;
            }

            // From here on, the same pipeline as GetDataAsync.
            var requestHandler = GetRequestHandler(dataStreamId, request);

            var tokenSource = new CancellationTokenSource();
            var response = await requestHandler.ProcessRequestAsync(request, tokenSource.Token);

            if (response.Status != (int)HttpStatusCode.OK)
            {
                throw new WebFaultException((HttpStatusCode)response.Status);
            }

            return CreateResponse(response.Content);
        }

        /// <summary>
        /// Returns data from data stream represented by the <see cref="DataStream.Id"/> for an instance of <see cref="DataView"/>
        /// represented by the <see cref="DataRequest.DataViewName"/>.
        /// </summary>
        /// <param name="dataStreamId">The <see cref="DataStream.Id"/>.</param>
        /// <param name="request">The request object.</param>
        [OperationContract(Name = "GetVisualDesignerData")]
        [WebInvoke(UriTemplate = "designer/data?dataStreamId={dataStreamId}",
            RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        [XsrfTokenOperationBehavior]
        public async Task<Stream> GetVisualDesignerDataAsync(string dataStreamId, VisualDesignerDataRequest request)
        {
            if (WebOperationContext.Current != null)
            {
                WebOperationContext.Current.OutgoingRequest.ContentType = jsonContentType;
            }

            // From here on, the same pipeline as GetDataAsync.
            var requestHandler = GetRequestHandler(dataStreamId, request);

            var tokenSource = new CancellationTokenSource();
            var response = await requestHandler.ProcessRequestAsync(request, tokenSource.Token);

            if (response.Status != (int)HttpStatusCode.OK)
            {
                throw new WebFaultException((HttpStatusCode)response.Status);
            }

            return CreateResponse(response.Content);
        }
        #endregion

        #region Private members
        /// <summary>
        /// Called first by every edit and suite endpoint; the read endpoints do not call it and
        /// instead carry DesigntimeAuthorizationPolicy in their descriptor.
        /// </summary>
        private void ValidatePermissions()
        {
            // Administrators and developers pass. Everyone else needs access above Read on this
            // fixed table id; Read or lower is rejected.
            var user = WorkflowRuntime.Engine.GetCurrentUserWithCheck();

            // The table permission is fetched for every caller, including administrators and
            // developers, before the role check.
            var tablePermissionAccess = WorkflowRuntime.Engine.GetService<Sequence.Security.IAuthorizationService>()
                        .GetTablePermission(user.UserId, new Guid("86093b5e-e112-481e-966a-49d536f9197e"));

            if (!user.IsAdministrator && !user.IsDeveloper && tablePermissionAccess <= Sequence.Security.TablePermissionAccess.Read)
            {
                // The localized message is sent as the fault body with status 403.
                throw new WebFaultException<string>(Rs.ErrorPermissionsExpected, HttpStatusCode.Forbidden);
            }
        }

        /// <summary>
        /// Configuration comes first because both the descriptor and its authorization policy are
        /// built with it.
        /// </summary>
        private static IRequestHandler GetRequestHandler(string sessionKey, IRequest request)
        {
            var config = CreateRequestSpecificConfiguration(request);
            var dataStreamDescriptor = GetDataStreamDescriptor(sessionKey, config);
            return dataStreamDescriptor.RequestHandler;
        }

        private static DataStreamDescriptor GetDataStreamDescriptor(string sessionKey,
            IDataStreamConfiguration config)
        {
            var session = DesigntimeService.GetDesignerSession(sessionKey);
            var authPolicy = new AuthorizationPolicyDescriptor(new DesigntimeAuthorizationPolicy(), config);
            // session may be null for an unknown key, and then the descriptor receives a null data
            // stream.
            return new DataStreamDescriptor(session?.DataStream, config, new[] { authPolicy });
        }

        /// <summary>
        /// A request whose Parameters hold LoadDesigntimeConfiguration set to true gets a new
        /// configuration that wraps the runtime services in DesigntimeCommonServices; a missing or
        /// false entry gets the shared runtime configuration; a value that is not a bool throws
        /// InvalidCastException at the cast.
        /// </summary>
        private static IDataStreamConfiguration CreateRequestSpecificConfiguration(IRequest request)
        {
            var dsRuntime = WorkflowRuntime.Engine.GetService<IDataStreamRuntime>();

            object loadDtConfig = null;
            if (request.Parameters.TryGetValue(DataStreamDesigntimeParameterKeys.LoadDesigntimeConfiguration, out loadDtConfig)
                && ((bool)loadDtConfig))
            {
                return new DataStreamConfiguration(new DesigntimeCommonServices(dsRuntime.Configuration.Services));
            }

            return dsRuntime.Configuration;
        }

        private static Stream CreateResponse(object response)
        {
            var stream = new MemoryStream();
            var serializer = JsonSerializerHelper.CreateSerializer();
            // The writer is flushed but not disposed, because disposing the StreamWriter would
            // also close the MemoryStream that is returned.
            var jsonTextWriter = new JsonTextWriter(new StreamWriter(stream, Encoding.UTF8));
            serializer.Serialize(jsonTextWriter, response);
            jsonTextWriter.Flush();

            // Rewinding lets WCF read the body from the start; left at the end, the stream would
            // read as empty.
            stream.Position = 0;

            return stream;
        }

        private static Type GenerateVisualType(Model.Tile addedTile)
        {
            var assemblyName = Assembly.GetExecutingAssembly().GetReferencedAssemblies().FirstOrDefault(an => an.Name == "SelleZo.Sequence.DataStreams");

            // throwOnError false and ignoreCase true: a type name that is not found, in any letter
            // case, yields null rather than an exception.
            return Type.GetType("SelleZo.Sequence.DataStreams." + addedTile.Type + ", " + assemblyName.FullName, false, true);
        }
        #endregion

        /// <summary>
        /// Dispose of used resources.
        /// </summary>
        public void Dispose()
        {
            // Setting the field to null makes a second Dispose call a no-op.
            if (globalizationContext != null)
            {
                globalizationContext.Dispose();
                globalizationContext = null;
            }
        }
        #region DesigntimeService Property

        private System.IDisposable globalizationContext;

        /// <summary>
        /// Resolved from the workflow engine on every access rather than cached.
        /// </summary>
        private static IDataStreamDesigntimeService DesigntimeService
        {
            get { return WorkflowRuntime.Engine.GetService<IDataStreamDesigntimeService>(); }
        }

        #endregion
    }
}
