/*
 * Handles design-time changes to data streams, including adding, deleting, duplicating and editing
 * them, and serves the definition-load interface for elements held in edit contexts. Every add,
 * delete, duplicate and edit request goes through CreateEditContext, which checks the current
 * user, picks or clones the root element, registers it with its parent and hooks the context's
 * dispose and save events. When a committed context is disposed or saved, a change notification is
 * sent at once if there is no ambient transaction. Otherwise it is queued in a static
 * per-transaction map and sent only if that transaction commits. OnStarted must run first, because
 * it fills the definition services that lookup, copy naming and the load methods depend on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Transactions;
using SelleZo.Sequence.DataStreams.Utility;
using SelleZo.Sequence.DataStreams;
using SelleZo.Sequence.DataStreams.Data;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Security;

namespace SelleZo.Sequence.DataStreams.Runtime
{
    public sealed class DataStreamDesignService : WorkflowEngineService, IDataStreamDesignService, IDataStreamDefinitionLoadService
    {
        #region Member Variables

        /// <summary>
        /// The same object as definitionService, seen through its load interface. The explicit load
        /// methods below delegate to it for streams that are not inside an edit context.
        /// </summary>
        private IDataStreamDefinitionLoadService defLoadService;
        private IDataStreamDefinitionService definitionService;
        /// <summary>
        /// Shared by every instance of the service and keyed by ambient transaction. Access is
        /// guarded by locking the dictionary itself, and each entry is removed when its transaction
        /// completes.
        /// </summary>
        private static readonly Dictionary<Transaction, List<DataStreamEditContext>> transactionContexts = new Dictionary<Transaction, List<DataStreamEditContext>>();

        #endregion

        public void AddDataStream(DataStream dataStream)
        {
            if (dataStream.IsPersisted)
            {
                ThrowUtil.DataStreamAlreadyExists(dataStream);
            }

            // Disposing the context at the end of the using block raises ContextDisposing, whose
            // handler may send or queue the change notification.
            using (var context = CreateEditContext(dataStream, WorkflowElementChangeAction.Add))
            {
                context.SubmitChanges(WorkflowEditContextSubmitOptions.All);
            }
        }

        public void DeleteDataStream(DataStream dataStream)
        {
            if (!dataStream.IsPersisted)
            {
                throw ThrowUtil.CannotDeleteNonPersistedDataStream();
            }

            // A delete always targets a persisted owner element. CreateEditContext clones it, so
            // the context works on a copy rather than on the passed instance.
            using (var context = CreateEditContext(dataStream, WorkflowElementChangeAction.Delete))
            {
                context.SubmitChanges();
            }
        }

        public string DuplicateDataStream(DataStream dataStream)
        {
            if (!dataStream.IsPersisted)
            {
                throw ThrowUtil.CannotDuplicateNonPersistedDataStream();
            }

            // The duplicate gets a generated copy name and is placed in the "Default" container
            // before being added as a new, unpersisted stream.
            var cloner = new DataStreamDuplicator(dataStream);
            var clone = cloner.Duplicate(GetDataStreamCopyName(dataStream)) as DataStream;

            clone.Container = "Default";

            using (var context = CreateEditContext(clone, WorkflowElementChangeAction.Add))
            {
                context.SubmitChanges();

            }
            return clone.Name;
        }

        private string GetDataStreamCopyName(DataStream dataStream)
        {
            // The pattern ends with the escaped name, whitespace, "copy" and optional digits at
            // the end of the string. The match is case-insensitive and has no start anchor, so for
            // name "Sales" both "Sales Copy" and "Old Sales copy7" match.
            var nameRegEx = Regex.Escape(dataStream.Name) + @"\scopy)\d*$";
            nameRegEx = "(?i)(" + nameRegEx;
            var regEx = new Regex(nameRegEx, RegexOptions.IgnoreCase);
            // This query is deferred, so it is evaluated once by Count() and again when the
            // numbers are collected.
            var filteredDataStreams = definitionService.DataStreams.Where(m => regEx.IsMatch(m.Name)).OrderByDescending(m => m.Name);
            var copyName = dataStream.Name + " Copy";
            // Worked cases for "Sales": no matches gives "Sales Copy". Only "Sales Copy" existing
            // gives "Sales Copy2", since no name ends in digits. "Sales Copy" and "Sales Copy3"
            // existing give "Sales Copy4".
            if (filteredDataStreams.Count() > 0)
            {
                var copyNumberRegEx = @"\d+$";
                var copyNumberRegex = new Regex(copyNumberRegEx, RegexOptions.IgnoreCase);
                var numbers = filteredDataStreams
                   .Where(m => copyNumberRegex.IsMatch(m.Name))
                   .Select(m => int.Parse(copyNumberRegex.Match(m.Name).Value))
                   .ToList();

                if (numbers.Count > 0)
                {
                    // After sorting, Last() is the highest existing copy number, so the new name
                    // is one above it.
                    numbers.Sort();
                    copyName += (numbers.Last() + 1).ToString();
                }
                else
                {
                    copyName += "2";
                }
            }
            return copyName;
        }

        public DataStream GetDataStream(Guid dataStreamId)
        {
            return definitionService.GetDataStream(dataStreamId);
        }

        public DataStreamEditContext RequestEditContext(DataStreamElement dataStreamElement)
        {
            return CreateEditContext(dataStreamElement, WorkflowElementChangeAction.Modify);
        }

        /// <summary>
        /// Saving goes through the package data provider, fetched with a check from the engine. The
        /// timeout in seconds is passed on to the context.
        /// </summary>
        public void SubmitChanges(DataStreamEditContext context, WorkflowEditContextSubmitOptions option, int secondsTimeout)
        {
            IDataStreamPackageDataProvider provider = Engine.GetDataProviderWithCheck<IDataStreamPackageDataProvider>();
            context.SaveChanges(provider, secondsTimeout);
        }

        protected internal override void OnStarted()
        {
            base.OnStarted();

            definitionService = Engine.GetService<IDataStreamDefinitionService>();
            // The definition service must also implement the load interface, or this cast throws
            // InvalidCastException.
            defLoadService = (IDataStreamDefinitionLoadService)definitionService;
        }

        protected internal override void OnStopped()
        {
            base.OnStopped();
        }

        private DataStreamEditContext CreateEditContext(DataStreamElement dataStreamElement, WorkflowElementChangeAction action)
        {
            AuthenticatedUser user = Engine.GetCurrentUserWithCheck();

            DataStreamElement rootDataStreamElement = null;

            // For an add, the passed element itself becomes the root and is marked as owner. No
            // persistence or ownership check applies.
            if (action == WorkflowElementChangeAction.Add)
            {
                rootDataStreamElement = dataStreamElement;
                rootDataStreamElement.SetAsOwner();
            }
            else
            {
                if (!dataStreamElement.IsPersisted)
                {
                    throw ThrowUtil.CannotCreateEditContextForNotPersistedWorkflowElement();
                }

                if (!dataStreamElement.IsOwner)
                {
                    throw ThrowUtil.CannotCreateEditContextForWorkflowElementType(dataStreamElement.GetType());
                }

                // Modify and delete require a persisted owner element, and the context holds a
                // clone of it, made with Clone(false).
                rootDataStreamElement = (DataStreamElement)dataStreamElement.Clone(false);
            }

            DataStreamEditContext context = new DataStreamEditContext(new WorkflowEditContextServiceProvider(this), new SystemDataManager(Engine), rootDataStreamElement, user, action);

            WorkflowElement parent = dataStreamElement.Parent;
            if (parent != null)
            {
                // The root is registered with the parent under the original element's LocalId.
                // OnWorkflowEditContextDisposed undoes this registration.
                parent.RegisterWorkflowElement(rootDataStreamElement, dataStreamElement.LocalId);
            }

            context.ContextDisposing += new EventHandler(OnWorkflowEditContextDisposed);

            // Only modify contexts notify on save. Add and delete contexts notify through the
            // dispose handler.
            if (action == WorkflowElementChangeAction.Modify)
            {
                context.ContextSaved += new EventHandler<EventArgs>(OnDataStreamEditContextSaved);
            }

            return context;
        }

        private void OnDataStreamEditContextSaved(object sender, EventArgs e)
        {
            DataStreamEditContext ctx = (DataStreamEditContext)sender;
            RegisterEditContextTransactions(ctx);
        }

        private void OnWorkflowEditContextDisposed(object sender, EventArgs e)
        {
            DataStreamEditContext ctx = (DataStreamEditContext)sender;

            DataStreamElement rootDataStreamElement = ctx.RootDataStreamElement;
            // The parent is expected to be a DataStreamElement; the cast throws if it is another
            // element type.
            DataStreamElement parentWorkflow = (DataStreamElement)rootDataStreamElement.Parent;
            if (parentWorkflow != null)
            {
                parentWorkflow.UnregisterWorkflowElement(rootDataStreamElement);
            }

            RegisterEditContextTransactions(ctx);
        }

        private void RegisterEditContextTransactions(DataStreamEditContext ctx)
        {
            // Uncommitted contexts produce no notification and are never queued.
            if (ctx.IsCommitted)
            {
                Transaction currentTransaction = Transaction.Current;
                if (currentTransaction != null)
                {
                    lock (transactionContexts)
                    {
                        // The first committed context in a transaction creates that transaction's
                        // list, and later ones append to it.
                        if (!transactionContexts.ContainsKey(currentTransaction))
                        {
                            transactionContexts[currentTransaction] = new List<DataStreamEditContext>();
                        }

                        transactionContexts[currentTransaction].Add(ctx);
                        // Register on transaction completed notification delivery to send the change notification.
                        currentTransaction.TransactionCompleted += new TransactionCompletedEventHandler(OnTransactionCompleted);
                    }
                }
                else
                {
                    // With no ambient transaction, the change is treated as final and announced
                    // immediately.
                    NotifyChange(ctx.RootDataStreamElement, ctx.Action);
                }
            }
        }

        /// <summary>
        /// A completion handler is attached for each registered context, so one transaction can
        /// fire this several times. The first call removes and takes the list, and later calls find
        /// nothing and return.
        /// </summary>
        private static void OnTransactionCompleted(object sender, TransactionEventArgs e)
        {
            List<DataStreamEditContext> ctxs;
            lock (transactionContexts)
            {
                transactionContexts.TryGetValue(e.Transaction, out ctxs);
                transactionContexts.Remove(e.Transaction);
            }

            if (ctxs == null)
            {
                return;
            }

            // Queued contexts of an aborted or in-doubt transaction are dropped without
            // notification.
            if (e.Transaction.TransactionInformation.Status == TransactionStatus.Committed)
            {
                foreach (var ctx in ctxs)
                {
                    // This handler is static, so it reaches the instance method NotifyChange
                    // through the design service of the engine that owns each context.
                    IDataStreamDesignService designService = ctx.Engine.GetService<IDataStreamDesignService>();
                    DataStreamDesignService designServiceC = (DataStreamDesignService)designService;
                    designServiceC.NotifyChange(ctx.RootDataStreamElement, ctx.Action);
                }
            }
        }

        private void NotifyChange(DataStreamElement dataStreamElement, WorkflowElementChangeAction action)
        {
            // If the engine has no notification service, the change is silently not announced.
            INotificationService notificationService = Engine.GetService<INotificationService>();
            if (notificationService != null)
            {
                var message = new DataStreamChangeNotificationMessage(dataStreamElement, action);
                notificationService.Notify(message);
            }
        }

        /// <summary>
        /// Each item is added as a clone, made with Clone(false), to the target collection. The
        /// target is not cleared first, so existing entries stay.
        /// </summary>
        private void CloneCollection<T>(ICollection<T> items, ICollection<T> clonedItems) where T : DataStreamElement
        {
            foreach (T item in items)
            {
                clonedItems.Add((T)item.Clone(false));
            }
        }

        #region IDataStreamDefinitionLoadService Implementation

        /// <summary>
        /// Streams outside an edit context load visuals the normal way. Streams inside one get
        /// clones of the stored stream's visuals, looked up by Id, so the context's copies are
        /// separate from the loaded definition's instances.
        /// </summary>
        void IDataStreamDefinitionLoadService.LoadVisuals(DataStream dataStream, ICollection<Visual> items)
        {
            if (!(dataStream.Context is DataStreamEditContext))
            {
                defLoadService.LoadVisuals(dataStream, items);
                return;
            }

            DataStream loadedDataStream = defLoadService.GetDataStream(dataStream.Id);
            CloneCollection<Visual>(loadedDataStream.Visuals, items);
        }

        /// <summary>
        /// Same pattern as LoadVisuals, for dashboards.
        /// </summary>
        void IDataStreamDefinitionLoadService.LoadDashboards(DataStream dataStream, ICollection<Dashboard> items)
        {
            if (!(dataStream.Context is DataStreamEditContext))
            {
                defLoadService.LoadDashboards(dataStream, items);
                return;
            }

            DataStream loadedDataStream = defLoadService.GetDataStream(dataStream.Id);
            CloneCollection<Dashboard>(loadedDataStream.Dashboards, items);
        }

        /// <summary>
        /// Same pattern as LoadVisuals, for dashboard filters.
        /// </summary>
        void IDataStreamDefinitionLoadService.LoadDashboardFilters(DataStream dataStream, ICollection<DashboardFilter> items)
        {
            if (!(dataStream.Context is DataStreamEditContext))
            {
                defLoadService.LoadDashboardFilters(dataStream, items);
                return;
            }

            DataStream loadedDataStream = defLoadService.GetDataStream(dataStream.Id);
            CloneCollection<DashboardFilter>(loadedDataStream.DashboardFilters, items);
        }

        /// <summary>
        /// Same pattern as LoadVisuals, for data sources.
        /// </summary>
        void IDataStreamDefinitionLoadService.LoadDataSources(DataStream dataStream, ICollection<DataSource> items)
        {
            if (!(dataStream.Context is DataStreamEditContext))
            {
                defLoadService.LoadDataSources(dataStream, items);
                return;
            }

            DataStream loadedDataStream = defLoadService.GetDataStream(dataStream.Id);
            CloneCollection<DataSource>(loadedDataStream.DataSources, items);
        }

        /// <summary>
        /// Same pattern as LoadVisuals, for data views.
        /// </summary>
        void IDataStreamDefinitionLoadService.LoadDataViews(DataStream dataStream, ICollection<DataView> items)
        {
            if (!(dataStream.Context is DataStreamEditContext))
            {
                defLoadService.LoadDataViews(dataStream, items);
                return;
            }

            DataStream loadedDataStream = defLoadService.GetDataStream(dataStream.Id);
            CloneCollection<DataView>(loadedDataStream.DataViews, items);
        }

        /// <summary>
        /// Same pattern as LoadVisuals, for authorization policies.
        /// </summary>
        void IDataStreamDefinitionLoadService.LoadAuthorizationPolicies(DataStream dataStream, ICollection<AuthorizationPolicy> items)
        {
            if (!(dataStream.Context is DataStreamEditContext))
            {
                defLoadService.LoadAuthorizationPolicies(dataStream, items);
                return;
            }

            DataStream loadedDataStream = defLoadService.GetDataStream(dataStream.Id);
            CloneCollection<AuthorizationPolicy>(loadedDataStream.AuthorizationPolicies, items);
        }

        #endregion

        #region Private Types

        /// <summary>
        /// Given to every edit context as its service provider, so elements inside a context that
        /// ask for the load interface reach this design service's cloning loaders.
        /// </summary>
        private class WorkflowEditContextServiceProvider : SelleZo.Sequence.Runtime.IServiceProviderEx, IServiceProvider
        {
            private readonly DataStreamDesignService designService;

            internal WorkflowEditContextServiceProvider(DataStreamDesignService designService)
            {
                this.designService = designService;
            }

            public object GetService(Type serviceType)
            {
                // Only the load interface is redirected to the design service. Every other type is
                // resolved by the engine.
                if (serviceType == typeof(IDataStreamDefinitionLoadService))
                {
                    return this.designService;
                }

                return this.designService.Engine.GetService(serviceType);
            }

            public T GetService<T>()
            {
                // The cast throws if the returned service is not a T.
                return (T)this.GetService(typeof(T));
            }
        }

        #endregion
    }
}
