/*
 * Records the edits made to one data stream element tree and writes them to storage as a package
 * of serialized parts. The constructor attaches the context to the root element and registers the
 * root as added or deleted according to the requested action. Change notifications that arrive
 * through IWorkflowEditContext are added to the shared change manager. SaveChanges runs the
 * processing either inside an existing ambient transaction or inside a new retried
 * TransactionScope, then marks the context committed, raises ContextSaved and resets the pending
 * changes. Processing builds one package context per pass and turns the pending changes into
 * added, modified and deleted parts. The processedElements list keeps an element from being
 * written twice in one pass.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Transactions;
using System.Xml;

using SelleZo.Sequence.Diagnostics;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.DataStreams.Data;
using SelleZo.Sequence.Extensions;
using SelleZo.Sequence.DataStreams.Model;
using SelleZo.Sequence.DataStreams.Packaging;
using SelleZo.Sequence.DataStreams.Security;
using SelleZo.Sequence.DataStreams.Security.AccessControl;
using SelleZo.Sequence.DataStreams.Serialization;
using SelleZo.Sequence.Internal;

using ComponentSubmitChangesOptions = SelleZo.Sequence.ComponentModel.ComponentSubmitChangesOptions;
using IComponentEditContext = SelleZo.Sequence.ComponentModel.IComponentEditContext;
using SelleZo.Sequence.Security.AccessControl;

namespace SelleZo.Sequence.DataStreams.Runtime
{
  /// <summary>
  /// Edit context for one data stream root element and the user who edits it. The
  /// IComponentEditContext members are implemented explicitly and throw NotSupportedException, so
  /// callers work with this type through its own members or through IWorkflowEditContext.
  /// </summary>
  public sealed class DataStreamEditContext : DataStreamDefinitionContext, IWorkflowEditContext, IComponentEditContext
  {
    #region Private Members

    /// <summary>
    /// Lets the body of Dispose run only once, even if Dispose is called repeatedly.
    /// </summary>
    private bool disposed;
    /// <summary>
    /// Ids of the elements already turned into package parts during the current pass. It is cleared
    /// at the start of each transactional attempt, so a retried attempt starts again from an empty
    /// list.
    /// </summary>
    private List<Guid> processedElements;

    #endregion Private Members

    #region Constructor

    /// <summary>
    /// The action decides the root's initial bookkeeping. Add and Delete register the root in the
    /// change manager right away. Modify registers nothing here and relies on later change
    /// notifications.
    /// </summary>
    internal DataStreamEditContext(IServiceProviderEx provider, SystemDataManager systemDataManager, DataStreamElement rootDataStreamElement, AuthenticatedUser user, WorkflowElementChangeAction action)
      : base(provider, systemDataManager)
    {
      Engine = provider.GetService<IWorkflowEngine>();
      Changes = new WorkflowElementChangeManager(this);

      RootDataStreamElement = rootDataStreamElement;
      // The root is used immediately, so a null root fails here before any other state is set.
      RootDataStreamElement.AttachContext(this);

      processedElements = new List<Guid>();

      User = user;
      Action = action;

      // Any action other than Add or Delete, including Modify, leaves the change lists empty at
      // this point.
      switch (Action)
      {
        case WorkflowElementChangeAction.Add:
          Changes.AddToAdded(RootDataStreamElement);
          break;
        case WorkflowElementChangeAction.Delete:
          Changes.AddToDeleted(RootDataStreamElement);
          break;
      }
    }

    #endregion Constructor

    #region Events

    /// <summary>
    /// Raised synchronously from NotifyWorkflowElementChanging, before an element changes.
    /// </summary>
    internal event EventHandler<WorkflowElementChangingEventArgs> WorkflowElementChanging;
    /// <summary>
    /// Raised before the change is recorded in Changes, so handlers see the change lists as they
    /// were before this change.
    /// </summary>
    internal event EventHandler<WorkflowElementChangedEventArgs> WorkflowElementChanged;
    /// <summary>
    /// Raised once per successful save, after IsCommitted has been set to true and before Changes
    /// is reset.
    /// </summary>
    internal event EventHandler<EventArgs> ContextSaved;

    #endregion Events

    #region Private Properties

    private AuthenticatedUser User { get; }

    #endregion Private Properties

    #region Internal Properties

    internal WorkflowElementChangeManager Changes { get; }

    /// <summary>
    /// Becomes true after a successful save. OnContextSaved sets it back to false only when a
    /// ContextSaved handler is attached. Dispose sets it to false when no changes are pending.
    /// </summary>
    internal bool IsCommitted { get; private set; }

    internal IWorkflowEngine Engine { get; }

    internal WorkflowElementChangeAction Action { get; }

    #endregion Internal Properties

    #region Public Properties

    public DataStreamElement RootDataStreamElement { get; }

    #endregion Public Properties

    #region Public Methods

    /// <summary>
    /// Submits everything, using the database command timeout from configuration.
    /// </summary>
    public void SubmitChanges()
    {
      SubmitChanges(WorkflowEditContextSubmitOptions.All);
    }

    /// <summary>
    /// Takes its timeout in seconds from the configured database's CommandTimeout.
    /// </summary>
    public void SubmitChanges(WorkflowEditContextSubmitOptions options)
    {
      SubmitChanges(options, ConfigUtil.GetDatabase().CommandTimeout);
    }

    /// <summary>
    /// Hands this context to the IDataStreamDesignService resolved from Provider. The persisting
    /// itself happens in SaveChanges, which receives the data provider from its caller.
    /// </summary>
    public void SubmitChanges(WorkflowEditContextSubmitOptions options, Int32 secondsTimeout)
    {
      Provider.GetService<IDataStreamDesignService>().SubmitChanges(this, options, secondsTimeout);
    }

    #endregion Public Methods

    #region Protected Methods

    /// <summary>
    /// The base class is disposed first. The local clean-up runs only on the first call, whatever
    /// the value of disposing.
    /// </summary>
    protected override void Dispose(Boolean disposing)
    {
      base.Dispose(disposing);

      if (!disposed)
      {
        if (!Changes.HasChanges)
        {
          IsCommitted = false;
        }

        disposed = true;
      }
    }

    #endregion Protected Methods

    #region Internal Methods

    /// <summary>
    /// Takes one of two paths. When an ambient transaction exists, the changes are processed
    /// directly, with no scope of its own and no retry, and committing is left to the owner of that
    /// transaction. Otherwise each attempt runs in a fresh scope under a fixed-backoff retry, and
    /// the data provider's error detection decides which failures are retried. Any failure that
    /// escapes is traced when error tracing is enabled and then rethrown unchanged.
    /// </summary>
    internal void SaveChanges(IDataStreamPackageDataProvider dataProvider, int secondsTimeout)
    {
      try
      {
        if (Transaction.Current != null)
        {
          ProcessChanges(dataProvider, null);
        }
        else
        {
          // The retry policy re-runs the whole lambda, so each attempt opens a new scope and
          // rebuilds every part from scratch.
          var retry = Retry.Create(Retry.FixedRetryBackoff, dataProvider.ErrorDetection);
          retry.Execute<object>(() =>
          {
            // Disposing the scope commits only if ProcessChanges reached scope.Complete(). An
            // exception before that point rolls back the attempt.
            using (var scope = GetTransactionScope(secondsTimeout))
              ProcessChanges(dataProvider, scope);

            return null;
          });
        }

        // Reached only after processing finished without an exception on one of the two paths.
        IsCommitted = true;

        // Handlers run while IsCommitted is true and the change lists are still populated, because
        // Reset comes afterwards.
        OnContextSaved();

        // Clears the pending changes only after the save succeeded and the handlers have run.
        Changes.Reset();
      }
      catch (Exception exception)
      {
        // Tracing is optional; the bare throw keeps the original stack trace.
        if (DiagnosticUtility.Designtime.ShouldTraceError)
        {
          DiagnosticUtility.Designtime.TraceErrorData(exception);
        }

        throw;
      }
    }

    #endregion Internal Methods

    #region Private DataContext Methods

    /// <summary>
    /// Clears the processed Ids, processes the changes only when some are pending, and completes
    /// the scope when one was given. With no pending changes the scope is still completed, so the
    /// empty attempt commits. In the ambient-transaction path, scope is null and nothing is
    /// completed here.
    /// </summary>
    private void ProcessChanges(IDataStreamPackageDataProvider dataProvider, TransactionScope scope)
    {
      processedElements.Clear();

      try
      {
        if (Changes.HasChanges)
        {
          ProcessChanges(dataProvider);
        }

        if (scope != null)
        {
          scope.Complete();
        }
      }
      catch (Exception)
      {
        throw;
      }
    }

    private void ProcessChanges(IDataStreamPackageDataProvider dataProvider)
    {
      // Casts the root to DataStream and asks the runtime's configured package provider for a
      // package. That package is wrapped in a fresh part context, so the three part lists start
      // empty on every pass.
      var dataContext = new DataStreamPackageDataContext(Engine.GetService<IDataStreamRuntime>().Configuration.Services.GetService<IDataStreamPackageProvider>().CreateDataStreamPackage((DataStream)RootDataStreamElement));

      // The three checks pick exactly one branch by Action. If the action is none of Add, Delete
      // or Modify, no branch runs after the package is created.
      if (typeof(DataStream).IsAssignableFrom(RootDataStreamElement.GetType()) && Action == WorkflowElementChangeAction.Add)
      {
        ProcessAddDataStream((DataStream)RootDataStreamElement, dataContext, dataProvider);
      }

      if (typeof(DataStream).IsAssignableFrom(RootDataStreamElement.GetType()) && Action == WorkflowElementChangeAction.Delete)
      {
        var dataStream = (DataStream)RootDataStreamElement;

        ProcessDeleteDataStream(dataStream, dataContext, dataProvider);
        // Removes the package first and then deletes every role binding in the data stream's
        // security.
        DeleteDataStreamSecurity(dataStream);
      }

      if (typeof(DataStream).IsAssignableFrom(RootDataStreamElement.GetType()) && Action == WorkflowElementChangeAction.Modify)
      {
        ProcessModifyDataStream((DataStream)RootDataStreamElement, dataContext, dataProvider);
      }
    }

    /// <summary>
    /// Handles a new data stream. One engine timestamp and the current user's Id fill the package's
    /// created fields and the stream's created and updated fields. The root part comes first. Then
    /// the added children are written in this order: data sources, data views, dashboards, visuals,
    /// dashboard filters and policies. Only AddedWorkflowElements is read here. Everything is sent
    /// to the provider in a single AddDataStreamPackage call.
    /// </summary>
    private void ProcessAddDataStream(DataStream dataStream, DataStreamPackageDataContext dataContext, IDataStreamPackageDataProvider dataProvider)
    {
      var package = dataContext.Package;
      
      package.CreatedAt = dataStream.CreatedAt = dataStream.UpdatedAt = Engine.GetEngineTime();
      package.CreatedById = dataStream.CreatedById = dataStream.UpdatedById = User.UserId;
      package.Container = dataStream.Container;
      
      // The root part takes its Id and Name from the stream, with Kind DataStream.
      var packagePart = dataContext.Package.CreatePackagePart<DataStream>();
      packagePart.Id = dataStream.Id;
      packagePart.Name = dataStream.Name;
      packagePart.Kind = DataStreamPackagePartKind.DataStream;
      packagePart.ContentType = "application/sqml";

      // Serialization comes before InitDataStreamElement, so the part holds the element's values
      // as they were when the save was made.
      SerializeToPackagePart(dataStream, packagePart);

      dataContext.AddedParts.Add(packagePart);

      // Copies the root's current property values into a new persisted property bag.
      InitDataStreamElement(dataStream);

      // Elements whose Id was already processed are skipped. For example, if the added list holds
      // element A twice, the first pass adds A to processedElements and the second occurrence
      // writes nothing.
      foreach (var dataSource in Changes.AddedWorkflowElements.OfType<DataSource>())
      {
        if (!processedElements.Contains(dataSource.Id))
        {

          ProcessAddDataSource(dataSource, dataContext);
        }
      }

      foreach (var dataView in Changes.AddedWorkflowElements.OfType<DataView>())
      {
        if (!processedElements.Contains(dataView.Id))
        {
          ProcessAddDataView(dataView, dataContext);
        }
      }

      foreach (var dashboard in Changes.AddedWorkflowElements.OfType<Dashboard>())
      {
        if (!processedElements.Contains(dashboard.Id))
        {
          ProcessAddDashboard(dashboard, dataContext);
        }
      }

      foreach (var visual in Changes.AddedWorkflowElements.OfType<Visual>())
      {
        if (!processedElements.Contains(visual.Id))
        {
          ProcessAddVisual(visual, dataContext);
        }
      }

      foreach (var dashboardFilter in Changes.AddedWorkflowElements.OfType<DashboardFilter>())
      {
        if (!processedElements.Contains(dashboardFilter.Id))
        {
          ProcessAddDashboardFilter(dashboardFilter, dataContext);
        }
      }

      foreach (var policy in Changes.AddedWorkflowElements.OfType<AuthorizationPolicy>())
      {
        if (!processedElements.Contains(policy.Id))
        {
          ProcessAddAuthorizationPolicy(policy, dataContext);
        }
      }

      // The root's Id is recorded last, because none of the loops above match the DataStream type.
      processedElements.Add(dataStream.Id);

      // Only AddedParts is passed; the modified and deleted lists stay unused in this path.
      dataProvider.AddDataStreamPackage(dataContext.Package, dataContext.AddedParts);
    }

    /// <summary>
    /// Handles a changed data stream. Only the updated fields and the container are stamped, and
    /// CreatedAt is left untouched. The root part goes into ModifiedPart. For each child type the
    /// order is added, then modified, then deleted, and the types are visited in this order: data
    /// sources, dashboards, visuals, filters, views and policies. Because of the processedElements
    /// check, only the first list that holds an element writes it. For example, a data source X
    /// that was added and then edited is in both lists; the add loop records X, and the modify loop
    /// skips it.
    /// </summary>
    private void ProcessModifyDataStream(DataStream dataStream, DataStreamPackageDataContext dataContext, IDataStreamPackageDataProvider dataProvider)
    {
      dataContext.Package.UpdatedAt = dataStream.UpdatedAt = Engine.GetEngineTime();
      dataContext.Package.UpdatedById = dataStream.UpdatedById = User.UserId;
      dataContext.Package.Container = dataStream.Container;

      var dataModelPart = dataContext.Package.CreatePackagePart<DataStream>();
      dataModelPart.Id = dataStream.Id;
      dataModelPart.Name = dataStream.Name;
      dataModelPart.Kind =DataStreamPackagePartKind.DataStream;
      dataModelPart.ContentType = "application/sqml";

      SerializeToPackagePart(dataStream, dataModelPart);

      dataContext.ModifiedPart.Add(dataModelPart);

      InitDataStreamElement(dataStream);

      foreach (var dataSource in Changes.AddedWorkflowElements.OfType<DataSource>())
      {
        if (!processedElements.Contains(dataSource.Id))
        {
          ProcessAddDataSource(dataSource, dataContext);
        }
      }

      foreach (var dataSource in Changes.ModifiedWorkflowElements.OfType<DataSource>())
      {
        if (!processedElements.Contains(dataSource.Id))
        {
          ProcessModifyDataSource(dataSource, dataContext);
        }
      }

      foreach (var dataSource in Changes.DeletedWorkflowElements.OfType<DataSource>())
      {
        if (!processedElements.Contains(dataSource.Id))
        {
          ProcessDeleteDataSource(dataSource, dataContext);
        }
      }

      foreach (var dashboard in Changes.AddedWorkflowElements.OfType<Dashboard>())
      {
        if (!processedElements.Contains(dashboard.Id))
        {
          ProcessAddDashboard(dashboard, dataContext);
        }
      }

      foreach (var dashboard in Changes.ModifiedWorkflowElements.OfType<Dashboard>())
      {
        if (!processedElements.Contains(dashboard.Id))
        {
          ProcessModifyDashboard(dashboard, dataContext);
        }
      }

      foreach (var dashboard in Changes.DeletedWorkflowElements.OfType<Dashboard>())
      {
        if (!processedElements.Contains(dashboard.Id))
        {
          ProcessDeleteDashboard(dashboard, dataContext);
        }
      }

      foreach (var visual in Changes.AddedWorkflowElements.OfType<Visual>())
      {
        if (!processedElements.Contains(visual.Id))
        {
          ProcessAddVisual(visual, dataContext);
        }
      }

      foreach (var visual in Changes.ModifiedWorkflowElements.OfType<Visual>())
      {
        if (!processedElements.Contains(visual.Id))
        {
          ProcessModifyVisual(visual, dataContext);
        }
      }

      foreach (var visual in Changes.DeletedWorkflowElements.OfType<Visual>())
      {
        if (!processedElements.Contains(visual.Id))
        {
          ProcessDeleteVisual(visual, dataContext);
        }
      }

      foreach (var dashboardFilter in Changes.AddedWorkflowElements.OfType<DashboardFilter>())
      {
        if (!processedElements.Contains(dashboardFilter.Id))
        {
          ProcessAddDashboardFilter(dashboardFilter, dataContext);
        }
      }

      foreach (var dashboardFilter in Changes.ModifiedWorkflowElements.OfType<DashboardFilter>())
      {
        if (!processedElements.Contains(dashboardFilter.Id))
        {
          ProcessModifyDashboardFilter(dashboardFilter, dataContext);
        }
      }

      foreach (var dashboardFilter in Changes.DeletedWorkflowElements.OfType<DashboardFilter>())
      {
        if (!processedElements.Contains(dashboardFilter.Id))
        {
          ProcessDeleteDashboardFilter(dashboardFilter, dataContext);
        }
      }
      
      foreach (var dataView in Changes.AddedWorkflowElements.OfType<DataView>())
      {
        if (!processedElements.Contains(dataView.Id))
        {
          ProcessAddDataView(dataView, dataContext);
        }
      }

      foreach (var dataView in Changes.ModifiedWorkflowElements.OfType<DataView>())
      {
        if (!processedElements.Contains(dataView.Id))
        {
          ProcessModifyDataView(dataView, dataContext);
        }
      }

      foreach (var dataView in Changes.DeletedWorkflowElements.OfType<DataView>())
      {
        if (!processedElements.Contains(dataView.Id))
        {
          ProcessDeleteDataView(dataView, dataContext);
        }
      }

      foreach (var policy in Changes.AddedWorkflowElements.OfType<AuthorizationPolicy>())
      {
        if (!processedElements.Contains(policy.Id))
        {
          ProcessAddAuthorizationPolicy(policy, dataContext);
        }
      }

      foreach (var policy in Changes.ModifiedWorkflowElements.OfType<AuthorizationPolicy>())
      {
        if (!processedElements.Contains(policy.Id))
        {
          ProcessModifyAuthorizationPolicy(policy, dataContext);
        }
      }

      foreach (var policy in Changes.DeletedWorkflowElements.OfType<AuthorizationPolicy>())
      {
        if (!processedElements.Contains(policy.Id))
        {
          ProcessDeleteAuthorizationPolicy(policy, dataContext);
        }
      }

      processedElements.Add(dataStream.Id);

      // Sends the package and all three part lists in one UpdateDataStreamPackage call.
      dataProvider.UpdateDataStreamPackage(dataContext.Package, dataContext.AddedParts, dataContext.ModifiedPart, dataContext.DeletedParts);
    }

    /// <summary>
    /// Only the package is passed to the provider; the child elements are not enumerated into parts
    /// here.
    /// </summary>
    private void ProcessDeleteDataStream(DataStream dataStream, DataStreamPackageDataContext dataContext, IDataStreamPackageDataProvider dataProvider)
    {
      dataProvider.DeleteDataStreamPackage(dataContext.Package);
    }

    /// <summary>
    /// A data source is stored as a part of kind DataModel, serialized into its Data.
    /// </summary>
    private void ProcessAddDataSource(DataSource dataSource, DataStreamPackageDataContext dataContext)
    {
      var packagePart = dataContext.Package.CreatePackagePart<DataSource>();
      packagePart.Id = dataSource.Id;
      packagePart.Name = dataSource.Name;
      packagePart.Kind = DataStreamPackagePartKind.DataModel;
      packagePart.ContentType = "application/sqml";

      SerializeToPackagePart(dataSource, packagePart);

      dataContext.AddedParts.Add(packagePart);

      InitDataStreamElement(dataSource);

      processedElements.Add(dataSource.Id);
    }

    /// <summary>
    /// A deleted part carries only its Id, Name and Kind, with empty Data. It is not serialized and
    /// InitDataStreamElement is not called.
    /// </summary>
    private void ProcessDeleteDataSource(DataSource dataSource, DataStreamPackageDataContext dataContext)
    {
      var packagePart = dataContext.Package.CreatePackagePart<DataSource>();
      packagePart.Id = dataSource.Id;
      packagePart.Name = dataSource.Name;
      packagePart.Kind = DataStreamPackagePartKind.DataModel;
      packagePart.ContentType = "application/sqml";
      packagePart.Data = String.Empty;

      dataContext.DeletedParts.Add(packagePart);

      processedElements.Add(dataSource.Id);
    }

    /// <summary>
    /// Writes a DataModel part with the current serialized state into ModifiedPart. No
    /// InitDataStreamElement call is made here.
    /// </summary>
    private void ProcessModifyDataSource(DataSource dataSource, DataStreamPackageDataContext dataContext)
    {
      var packagePart = dataContext.Package.CreatePackagePart<DataSource>();
      packagePart.Id = dataSource.Id;
      packagePart.Name = dataSource.Name;
      packagePart.Kind = DataStreamPackagePartKind.DataModel;
      packagePart.ContentType = "application/sqml";

      SerializeToPackagePart(dataSource, packagePart);

      dataContext.ModifiedPart.Add(packagePart);

      processedElements.Add(dataSource.Id);
    }

    /// <summary>
    /// A visual part uses Kind Visual. Its Data is produced by the same serializer as every other
    /// kind.
    /// </summary>
    private void ProcessAddVisual(Visual visual, DataStreamPackageDataContext dataContext)
    {
      var packagePart = dataContext.Package.CreatePackagePart<Visual>();
      packagePart.Id = visual.Id;
      packagePart.Name = visual.Name;
      packagePart.Kind = DataStreamPackagePartKind.Visual;
      packagePart.ContentType = "application/json";

      SerializeToPackagePart(visual, packagePart);

      dataContext.AddedParts.Add(packagePart);

      InitDataStreamElement(visual);

      processedElements.Add(visual.Id);
    }

    /// <summary>
    /// Same shape as the other deletes: identity fields and empty Data go into DeletedParts.
    /// </summary>
    private void ProcessDeleteVisual(Visual visual, DataStreamPackageDataContext dataContext)
    {
      var packagePart = dataContext.Package.CreatePackagePart<Visual>();
      packagePart.Id = visual.Id;
      packagePart.Name = visual.Name;
      packagePart.Kind = DataStreamPackagePartKind.Visual;
      packagePart.ContentType = "application/sqml";
      packagePart.Data = String.Empty;

      dataContext.DeletedParts.Add(packagePart);

      processedElements.Add(visual.Id);
    }

    /// <summary>
    /// Replaces the visual's stored data with its current serialization and then snapshots its
    /// properties.
    /// </summary>
    private void ProcessModifyVisual(Visual visual, DataStreamPackageDataContext dataContext)
    {
      var packagePart = dataContext.Package.CreatePackagePart<Visual>();
      packagePart.Id = visual.Id;
      packagePart.Name = visual.Name;
      packagePart.Kind = DataStreamPackagePartKind.Visual;
      packagePart.ContentType = "application/sqml";

      SerializeToPackagePart(visual, packagePart);

      dataContext.ModifiedPart.Add(packagePart);

      InitDataStreamElement(visual);

      processedElements.Add(visual.Id);
    }

    /// <summary>
    /// A dashboard filter is stored as a part of kind DashboardFilter.
    /// </summary>
    private void ProcessAddDashboardFilter(DashboardFilter filter, DataStreamPackageDataContext dataContext)
    {
      var packagePart = dataContext.Package.CreatePackagePart<DashboardFilter>();
      packagePart.Id = filter.Id;
      packagePart.Name = filter.Name;
      packagePart.Kind = DataStreamPackagePartKind.DashboardFilter;
      packagePart.ContentType = "application/json";

      SerializeToPackagePart(filter, packagePart);

      dataContext.AddedParts.Add(packagePart);

      InitDataStreamElement(filter);

      processedElements.Add(filter.Id);
    }

    /// <summary>
    /// Records the filter's Id, Name and Kind with empty Data in DeletedParts.
    /// </summary>
    private void ProcessDeleteDashboardFilter(DashboardFilter filter, DataStreamPackageDataContext dataContext)
    {
      var packagePart = dataContext.Package.CreatePackagePart<DashboardFilter>();
      packagePart.Id = filter.Id;
      packagePart.Name = filter.Name;
      packagePart.Kind = DataStreamPackagePartKind.DashboardFilter;
      packagePart.ContentType = "application/json";
      packagePart.Data = String.Empty;

      dataContext.DeletedParts.Add(packagePart);

      processedElements.Add(filter.Id);
    }

    /// <summary>
    /// Data is first set to the empty string and then overwritten with the serialized text by
    /// SerializeToPackagePart.
    /// </summary>
    private void ProcessModifyDashboardFilter(DashboardFilter filter, DataStreamPackageDataContext dataContext)
    {
      var packagePart = dataContext.Package.CreatePackagePart<DashboardFilter>();
      packagePart.Id = filter.Id;
      packagePart.Name = filter.Name;
      packagePart.Kind = DataStreamPackagePartKind.DashboardFilter;
      packagePart.ContentType = "application/json";
      packagePart.Data = String.Empty;

      SerializeToPackagePart(filter, packagePart);

      dataContext.ModifiedPart.Add(packagePart);

      InitDataStreamElement(filter);

      processedElements.Add(filter.Id);
    }

    /// <summary>
    /// A data view is stored as a part of kind DataView.
    /// </summary>
    private void ProcessAddDataView(DataView dataView, DataStreamPackageDataContext dataContext)
    {
      var packagePart = dataContext.Package.CreatePackagePart<DataView>();
      packagePart.Id = dataView.Id;
      packagePart.Name = dataView.Name;
      packagePart.Kind = DataStreamPackagePartKind.DataView;
      packagePart.ContentType = "application/sqml";
      SerializeToPackagePart(dataView, packagePart);

      dataContext.AddedParts.Add(packagePart);

      InitDataStreamElement(dataView);

      processedElements.Add(dataView.Id);
    }

    /// <summary>
    /// Identity fields only; Data is set to the empty string.
    /// </summary>
    private void ProcessDeleteDataView(DataView dataView, DataStreamPackageDataContext dataContext)
    {
      var packagePart = dataContext.Package.CreatePackagePart<DataView>();
      packagePart.Id = dataView.Id;
      packagePart.Name = dataView.Name;
      packagePart.Kind = DataStreamPackagePartKind.DataView;
      packagePart.ContentType = "application/sqml";

      packagePart.Data = String.Empty;

      dataContext.DeletedParts.Add(packagePart);

      processedElements.Add(dataView.Id);
    }

    /// <summary>
    /// Writes the view's current serialized state into ModifiedPart and snapshots its properties.
    /// </summary>
    private void ProcessModifyDataView(DataView dataView, DataStreamPackageDataContext dataContext)
    {
      var packagePart = dataContext.Package.CreatePackagePart<DataView>();
      packagePart.Id = dataView.Id;
      packagePart.Name = dataView.Name;
      packagePart.Kind = DataStreamPackagePartKind.DataView;
      packagePart.ContentType = "application/sqml";
      SerializeToPackagePart(dataView, packagePart);

      dataContext.ModifiedPart.Add(packagePart);

      InitDataStreamElement(dataView);

      processedElements.Add(dataView.Id);
    }

    /// <summary>
    /// A dashboard is stored as a part of kind Dashboard.
    /// </summary>
    private void ProcessAddDashboard(Dashboard dashboard, DataStreamPackageDataContext dataContext)
    {
      var packagePart = dataContext.Package.CreatePackagePart<Dashboard>();
      packagePart.Id = dashboard.Id;
      packagePart.Name = dashboard.Name;
      packagePart.Kind = DataStreamPackagePartKind.Dashboard;
      packagePart.ContentType = "application/sqml";
      SerializeToPackagePart(dashboard, packagePart);

      dataContext.AddedParts.Add(packagePart);

      InitDataStreamElement(dashboard);

      processedElements.Add(dashboard.Id);
    }

    /// <summary>
    /// Records the dashboard's identity fields with empty Data in DeletedParts.
    /// </summary>
    private void ProcessDeleteDashboard(Dashboard dashboard, DataStreamPackageDataContext dataContext)
    {
      var packagePart = dataContext.Package.CreatePackagePart<Dashboard>();
      packagePart.Id = dashboard.Id;
      packagePart.Name = dashboard.Name;
      packagePart.Kind = DataStreamPackagePartKind.Dashboard;
      packagePart.ContentType = "application/sqml";
      packagePart.Data = String.Empty;

      dataContext.DeletedParts.Add(packagePart);

      processedElements.Add(dashboard.Id);
    }

    /// <summary>
    /// Writes the dashboard's current serialized state into ModifiedPart and snapshots its
    /// properties.
    /// </summary>
    private void ProcessModifyDashboard(Dashboard dashboard, DataStreamPackageDataContext dataContext)
    {
      var packagePart = dataContext.Package.CreatePackagePart<Dashboard>();
      packagePart.Id = dashboard.Id;
      packagePart.Name = dashboard.Name;
      packagePart.Kind = DataStreamPackagePartKind.Dashboard;
      packagePart.ContentType = "application/sqml";
      SerializeToPackagePart(dashboard, packagePart);

      dataContext.ModifiedPart.Add(packagePart);

      InitDataStreamElement(dashboard);

      processedElements.Add(dashboard.Id);
    }

    /// <summary>
    /// An authorization policy is stored as a part of kind Policy.
    /// </summary>
    private void ProcessAddAuthorizationPolicy(AuthorizationPolicy policy, DataStreamPackageDataContext dataContext)
    {
      var packagePart = dataContext.Package.CreatePackagePart<AuthorizationPolicy>();
      packagePart.Id = policy.Id;
      packagePart.Name = policy.Name;
      packagePart.Kind = DataStreamPackagePartKind.Policy;
      packagePart.ContentType = "application/json";

      SerializeToPackagePart(policy, packagePart);

      dataContext.AddedParts.Add(packagePart);

      InitDataStreamElement(policy);

      processedElements.Add(policy.Id);
    }

    /// <summary>
    /// Records the policy's identity fields with empty Data in DeletedParts.
    /// </summary>
    private void ProcessDeleteAuthorizationPolicy(AuthorizationPolicy policy, DataStreamPackageDataContext dataContext)
    {
      var packagePart = dataContext.Package.CreatePackagePart<AuthorizationPolicy>();
      packagePart.Id = policy.Id;
      packagePart.Name = policy.Name;
      packagePart.Kind = DataStreamPackagePartKind.Policy;
      packagePart.ContentType = "application/sqml";
      packagePart.Data = String.Empty;

      dataContext.DeletedParts.Add(packagePart);

      processedElements.Add(policy.Id);
    }

    /// <summary>
    /// Writes the policy's current serialized state into ModifiedPart and snapshots its properties.
    /// </summary>
    private void ProcessModifyAuthorizationPolicy(AuthorizationPolicy policy, DataStreamPackageDataContext dataContext)
    {
      var packagePart = dataContext.Package.CreatePackagePart<AuthorizationPolicy>();
      packagePart.Id = policy.Id;
      packagePart.Name = policy.Name;
      packagePart.Kind = DataStreamPackagePartKind.Policy;
      packagePart.ContentType = "application/sqml";

      SerializeToPackagePart(policy, packagePart);

      dataContext.ModifiedPart.Add(packagePart);

      InitDataStreamElement(policy);

      processedElements.Add(policy.Id);
    }

    #endregion Private DataContext Methods

    #region Private Methods

    /// <summary>
    /// When no ContextSaved handler is attached, nothing runs and IsCommitted stays true after the
    /// save.
    /// </summary>
    private void OnContextSaved()
    {
      if (ContextSaved != null)
      {
        ContextSaved(this, EventArgs.Empty);

        // NOTE: Restore the value to false because previous value was set as true
        //       in order to provide access to DataStreamElements after changes
        //       are commited

        IsCommitted = false;
      }
    }

    /// <summary>
    /// Handlers run synchronously on the caller's thread; the null check skips the call when no one
    /// subscribed.
    /// </summary>
    private void NotifyWorkflowElementChanging(WorkflowElementChangingEventArgs e)
    {
      if (WorkflowElementChanging != null)
      {
        WorkflowElementChanging(this, e);
      }
    }

    /// <summary>
    /// Handlers run synchronously; the null check skips the call when no one subscribed.
    /// </summary>
    private void NotifyWorkflowElementChanged(WorkflowElementChangedEventArgs e)
    {
      if (WorkflowElementChanged != null)
      {
        WorkflowElementChanged(this, e);
      }
    }

    /// <summary>
    /// TransactionScopeOption.Required joins an ambient transaction when one exists and creates a
    /// new one otherwise. With no ambient transaction, a secondsTimeout of 30 gives a 30-second
    /// scope. With one, TimeSpan.Zero is passed, which TransactionScope treats as no timeout.
    /// </summary>
    private TransactionScope GetTransactionScope(Int32 secondsTimeout)
    {
      var timeout = Transaction.Current != null ? TimeSpan.Zero : TimeSpan.FromSeconds(secondsTimeout);

      return new TransactionScope(TransactionScopeOption.Required, timeout);
    }

    /// <summary>
    /// Gets the data stream's security from the engine's access control service and deletes all of
    /// its role bindings.
    /// </summary>
    private void DeleteDataStreamSecurity(DataStream dataStream)
    {
      var security = Engine.GetService<IAccessControlService>().GetDataStreamSecurity(dataStream);

      security.RoleBindings.DeleteAll();
    }

    #endregion Private Methods

    #region Private Static Methods

    /// <summary>
    /// Copies only the properties named in PropertySetters, reading each value through Get, into a
    /// new persisted bag, and then passes the bag to Init. A property that is absent from
    /// PropertySetters is not carried into the new bag.
    /// </summary>
    private static void InitDataStreamElement<T>(T element)
      where T : DataStreamElement, IPersistedWorkflowElement
    {
      var valuePropertyBag = new DataStreamPersistedPropertyBag();
      var elementPropertyBag = element.PropertyBag;

      foreach (var propertyName in elementPropertyBag.PropertySetters)
      {
        valuePropertyBag.Add(propertyName, elementPropertyBag.Get(propertyName));
      }

      element.Init(valuePropertyBag);
    }

    #endregion Private Static Methods

    #region Private Static Serialization Methods

    /// <summary>
    /// Writes the element as XML through an XmlWriter over a StringBuilder, with persisted objects
    /// excluded, and stores the resulting text in part.Data. Flush is called before reading the
    /// builder so that any buffered output is included.
    /// </summary>
    private static void SerializeToPackagePart(DataStreamElement element, IDataStreamPackagePart part)
    {
      var stringBuilder = new StringBuilder();

      using (var writer = XmlWriter.Create(stringBuilder))
      {
        var serializer = new DataStreamXmlWorkflowElementSerializer();

        serializer.Options.ExcludePersistedObjects = true;
        serializer.Serialize(writer, element);
        writer.Flush();

        part.Data = stringBuilder.ToString();
      }
    }

    #endregion Private Static Serialization Methods

    #region IComponentEditContext Interface

    /// <summary>
    /// Every IComponentEditContext member throws NotSupportedException, including the event
    /// accessors.
    /// </summary>
    object IComponentEditContext.Component => throw new NotSupportedException();

    bool IComponentEditContext.HasChanges => throw new NotSupportedException();

    ComponentSubmitChangesOptions IComponentEditContext.SubmitChangesOptions => throw new NotSupportedException();

    event EventHandler IComponentEditContext.Disposing { add => throw new NotSupportedException(); remove => throw new NotSupportedException(); }

    void IComponentEditContext.SubmitChanges()
    {
      throw new NotSupportedException();
    }

    #endregion IComponentEditContext Interface

    #region IWorkflowEditContext Interface

    /// <summary>
    /// Exposes the root data stream element as the workflow root.
    /// </summary>
    WorkflowElement IWorkflowEditContext.RootWorkflowElement => RootDataStreamElement;

    void IWorkflowEditContext.NotifyWorkflowElementChanging(WorkflowElementChangingEventArgs e)
    {
      NotifyWorkflowElementChanging(e);
    }

    /// <summary>
    /// Listeners are notified first, and then the affected elements are appended to the list that
    /// matches the action. An action other than Add, Modify or Delete raises the event but records
    /// nothing.
    /// </summary>
    void IWorkflowEditContext.NotifyWorkflowElementChanged(WorkflowElementChangedEventArgs e)
    {
      NotifyWorkflowElementChanged(e);

      switch (e.Action)
      {
        case WorkflowElementChangeAction.Add:
          Changes.AddToAdded(e.WorkflowElements);
          break;
        case WorkflowElementChangeAction.Modify:
          Changes.AddToModified(e.WorkflowElements);
          break;
        case WorkflowElementChangeAction.Delete:
          Changes.AddToDeleted(e.WorkflowElements);
          break;
      }
    }

    #endregion IWorkflowEditContext Interface

    #region Private Internal Classes

    /// <summary>
    /// Holds one package and the three part lists built for it during a single pass. The processing
    /// methods fill the lists, and the provider receives them at the end of the pass.
    /// </summary>
    private class DataStreamPackageDataContext
    {
      public DataStreamPackageDataContext(IDataStreamPackage package)
      {
        Package = package;
      }

      internal IDataStreamPackage Package { get; }

      internal List<IDataStreamPackagePart> AddedParts { get; } = new List<IDataStreamPackagePart>();

      internal List<IDataStreamPackagePart> DeletedParts { get; } = new List<IDataStreamPackagePart>();

      internal List<IDataStreamPackagePart> ModifiedPart { get; } = new List<IDataStreamPackagePart>();
    }

    #endregion Private Internal Classes
  }
}
