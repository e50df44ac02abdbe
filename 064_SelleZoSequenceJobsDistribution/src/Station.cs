namespace SelleZo.Sequence.Jobs.Distribution
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;

    using SelleZo.Sequence.Jobs.Distribution.Messages;
    using SelleZo.Sequence.Jobs.Distribution.Notifications;
    using SelleZo.Sequence.Runtime;
    using SelleZo.Sequence.Jobs.Utility;

    /// <summary>
    /// Base for a worker station; a subclass supplies the first state and the runtime advances
    /// states as each state asks for the next one.
    /// </summary>
    public abstract class Station<TStationContext> : IStation where TStationContext : class, IStationContext
    {
        #region Private members

        /// <summary>
        /// Owns the state loop: one background task swaps states, while notifications are forwarded
        /// to whichever state is current.
        /// </summary>
        private class StationRuntime
        {
            #region Action declaration and default initialization

            private Action<Message, CancellationToken> SendMessageToStateAction;

            /// <summary>
            /// Starts as a no-op that swaps itself for CleanState, so the first state replaced (the
            /// empty placeholder) is neither unsubscribed nor disposed.
            /// </summary>
            private Action<IStationState> CleanStateAction;

            #endregion Action declaration and default initialization

            #region Events

            public event Action<IStationState> StateChanging;

            public event Action<IStationState> StateChanged;

            #endregion Events

            private readonly INotificationService notificationService;

            private readonly ReaderWriterLockSlim stateLock;
            private readonly ManualResetEvent runningSignal;
            private readonly AutoResetEvent cancelSignal;
            private readonly AutoResetEvent nextStateReady;

            private IStationState state;
            /// <summary>
            /// Holds at most one pending state; a second SetNextState before the loop picks it up
            /// overwrites the first.
            /// </summary>
            private IStationState nextPendingState = EmptyStationState.Instance;

            private CancellationToken cancellationToken;
            private CancellationTokenSource cancellationTokenSource;

            private Task advanceStatesTask;

            public StationRuntime(INotificationService notificationService)
            {
                // Signaled means not running; Run resets it and Cancel sets it again, so the task
                // returned by Run ends on shutdown.
                this.runningSignal = new ManualResetEvent(true);
                this.SendMessageToStateAction = DontSendMessageToState;
                this.stateLock = new ReaderWriterLockSlim();
                // Unsignaled until Run, so a Cancel before Run returns early without touching
                // handles that are not yet in use.
                this.cancelSignal = new AutoResetEvent(false);
                // Starts signaled; SetNextState in Run sets it again anyway, so the first wait in
                // GetNextState never blocks.
                this.nextStateReady = new AutoResetEvent(true);

                this.notificationService = notificationService;
                this.state = EmptyStationState.Instance;

                this.CleanStateAction = DontCleanState;
            }

            public Task Run(IStationState initialState, CancellationToken cancellationToken)
            {
                // Allow the station to be canceled from now on:
                cancelSignal.Set();

                // Changed to a non-signaled state to mark the station as running:
                runningSignal.Reset();

                // Stop all processing if the service is stopped or cancelation has been requested.
                this.cancellationTokenSource = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
                this.cancellationToken = this.cancellationTokenSource.Token;

                if (cancellationToken.IsCancellationRequested)
                {
                    // Returns before subscribing or starting the loop, so nothing needs undoing
                    // when the token is already canceled.
                    return Task.FromCanceled(cancellationToken);
                }

                // Start sending messages from workerStation to the current state:
                SendMessageToStateAction = SendMessageToState;

                // Subscribe on new messages.
                notificationService.Receive -= OnNotificationReceived;
                // Removing first keeps a repeated Run from subscribing the same handler twice.
                notificationService.Receive += OnNotificationReceived;

                // set the initial state to the worker station:
                SetNextState(initialState);

                // Run the main thread:
                advanceStatesTask = Task.Factory.StartNew(AdvanceStatesThread, cancellationToken, TaskCreationOptions.LongRunning, TaskScheduler.Default);
                
                // Return a task that completes when the station shuts down:
                return Task.Factory.StartNew<bool>(runningSignal.SafeWaitOne, cancellationToken, TaskCreationOptions.LongRunning, TaskScheduler.Default);
            }

            public void Cancel()
            {
                // Canceling first lets the loop's checks see the request before the wait handle
                // below is released.
                cancellationTokenSource?.Cancel();

                // AutoResetEvent: this wait consumes the signal, so only the first Cancel after
                // Run gets past here and a second call returns.
                if (!cancelSignal.SafeWaitOne(0))
                {
                    return;
                }

                // If the process has not started, don't do anything:
                if (runningSignal.SafeWaitOne(0))
                {
                    return;
                }

                // Stop sending messages to the worker state:
                SendMessageToStateAction = DontSendMessageToState;

                // Stop processing any new messages:
                notificationService.Receive -= OnNotificationReceived;

                // Unlock the possibly blocked GetNextState and let advanceStatesTask finish:
                nextStateReady.Set();

                // Stop the latest state, then unsubscribe from its events:
                stateLock.Write(() =>
                {
                    state.Stop();
                    CleanStateAction(state);
                });

                // Wait for AdvanceStatesThread to finish:
                advanceStatesTask.SafeWait();
                
                // Dispose wait handles after they are no longer used by the background thread:
                cancelSignal.Dispose();
                // Safe only because advanceStatesTask has finished and will not wait on or set
                // these handles again.
                nextStateReady.Dispose();

                // Now that we are done with the state, we have to unlock the main Run method so it can continue without blocking:
                runningSignal.Set();
                // Disposed after the loop ends, since the loop takes this lock for each state
                // swap.
                stateLock.Dispose();
                
                // Dispose wait handles after they are no longer used by the service:
                runningSignal.Dispose();
            }

            /// <summary>
            /// Blocks until a state is pending, then takes it and leaves the empty state in its
            /// place.
            /// </summary>
            private IStationState GetNextState()
            {    
                // wait until the next state is available:
                if (!nextStateReady.SafeWaitOne())
                {
                    if (cancellationToken.IsCancellationRequested)
                    {
                        // The wait returned false during cancellation, so the loop gets a harmless
                        // empty state and exits.
                        return EmptyStationState.Instance;
                    }

                    // if the program reaches this line it means we never pick up a new state,
                    // which should not be possible... Throw exception to be safe:
                    throw new Exception(string.Format("Couldn't get next state. Current state is '{0}'.", state.GetType().Name));
                }

                // all concurrent access to nextState should be locked:
                lock (nextStateReady)
                {
                    var nextState = nextPendingState;
                    // Reset so the same pending state is never returned twice.
                    nextPendingState = EmptyStationState.Instance;
                    return nextState;
                }
            }

            /// <summary>
            /// Runs on a long-running thread: each pass takes the pending state, swaps it in and
            /// starts it; Start may block until that state requests the next one.
            /// </summary>
            private void AdvanceStatesThread()
            {
                while (!cancellationToken.IsCancellationRequested)
                {
                    IStationState nextState = GetNextState();

                    // Checked again after every step because Cancel may run at any time and
                    // already disposes the current state.
                    if (cancellationToken.IsCancellationRequested)
                    {
                        break;
                    }

                    // set the ChangeState callback:
                    nextState.ChangeState += SetNextState;

                    // fire the "changing" event:
                    StateChanging?.Invoke(nextState);

                    if (cancellationToken.IsCancellationRequested)
                    {
                        break;
                    }

                    // replace current state with the new state:
                    stateLock.Write(() =>
                    {
                        if (cancellationToken.IsCancellationRequested)
                        {
                            return;
                        }

                        var oldState = state;
                        // Unsubscribes the old state and disposes it while holding the write lock,
                        // so no message can reach a disposed state.
                        CleanStateAction(oldState);
                        state = nextState;
                    });

                    if (cancellationToken.IsCancellationRequested)
                    {
                        break;
                    }

                    // fire the "changed" event:
                    StateChanged?.Invoke(nextState);

                    // start running the state:
                    try
                    {
                        nextState.Start();
                    }
                    catch (TaskCanceledException)
                    {
                        // A state canceling its own work ends the loop rather than faulting the
                        // task.
                        break;
                    }
                }
            }

            private void SetNextState(IStationState stationState)
            {
                // concurrent access to nextState should be locked:
                lock (nextStateReady)
                {
                    nextPendingState = stationState;
                    // Set inside the lock so the pending state is stored before the loop can wake
                    // and read it.
                    nextStateReady.SafeSet();
                }
            }
            
            private void SendMessageToState(Message message, CancellationToken cancellationToken)
            {
                // Each message runs on the thread pool, so messages may reach the state
                // concurrently and out of order.
                Task.Run(delegate
                {
                    // Stop all processing if the service is stopped or cancelation has been requested.
                    if (cancellationToken.IsCancellationRequested)
                    {
                        return;
                    }

                    // Read the current state and handle the message under the read lock:
                    stateLock.Read(() => state.OnMessage(message));
                }, cancellationToken);
            }

            private void DontSendMessageToState(Message message, CancellationToken cancellationToken) { }

            private void CleanState(IStationState state)
            {
                // Turn off state changes from current state:
                state.ChangeState -= SetNextState;

                state.Dispose();
            }

            private void DontCleanState(IStationState state) => CleanStateAction = CleanState;

            /// <summary>
            /// Messages that are not of type Message arrive as null.
            /// </summary>
            protected virtual void OnNotificationReceived(object sender, NotificationEventArgs e) => SendMessageToStateAction(e.Message as Message, cancellationToken);
        }

        /// <summary>
        /// Runtime for this station, this is where the magic is happening.
        /// </summary>
        private readonly StationRuntime stationRuntime;

        private bool isDisposed = false;

        #endregion Private members

        #region Protected abstract members

        protected abstract IStationState CreateInitialState();

        #endregion

        #region Protected properties

        protected IFilteredNotificationService NotificationService { get; }

        internal TStationContext Context { get; }

        #endregion

        #region Public properties

        public IStationDetails Details => Context.Details;

        public IStationContext StationContext => Context;

        #endregion

        #region Public events

        public event Action<IStationState> StateChanging
        {
            add { stationRuntime.StateChanging += value; }
            remove { stationRuntime.StateChanging -= value; }
        }

        public event Action<IStationState> StateChanged
        {
            add { stationRuntime.StateChanged += value; }
            remove { stationRuntime.StateChanged -= value; }
        }

        #endregion Public events

        protected internal Station(TStationContext context, INotificationService notificationService)
        {
            if (context is null)
            {
                throw new ArgumentNullException(nameof(context));
            }

            this.Context = context;

            context.Logger.Information("Creating worker station...");

            // Setup filtered notification service
            this.NotificationService = new StationFilteredNotificationService(notificationService, context.Details, context.MessageOptions.GroupName);

            stationRuntime = new StationRuntime(NotificationService);
        }

        public Task ExecuteAsync()
        {
            if (Context.Logger.IsInformationEnabled())
            {
                Context.Logger.Information($"Starting {GetType().Name}...");
            }

            // Cancel task if host stops:
            Context.CancellationToken.Register(Dispose);

            IStationState initial = CreateInitialState();

            // Spawn a new thread to start processing:
            return this.stationRuntime.Run(initial, Context.CancellationToken);
        }

        /// <summary>
        /// Guarded by isDisposed so repeated calls cancel and dispose only once.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!isDisposed)
            {
                if (disposing)
                {
                    if (Context.Logger.IsInformationEnabled())
                    {
                        Context.Logger.Information($"Stopping {GetType().Name}...");
                    }

                    // The runtime is stopped before the context and notification service it uses
                    // are disposed.
                    stationRuntime.Cancel();

                    Context.Dispose();
                    NotificationService.Dispose();
                }

                isDisposed = true;
            }
        }

        public void Dispose() => Dispose(true);
    }
}
