/*
 * Keeps one DataContextManager per page and submits the changes made through bound controls and
 * entity data sources. OnInit registers the instance in Page.Items under its own type so
 * GetCurrent can find it. OnInit throws if another instance is already registered. The manager is
 * created lazily from a DataContextManagerCreating handler, and OnUnload disposes it unless a
 * DataContextManagerDisposing handler cancels. GetDataContextInternal resolves a DataContext for a
 * control by walking up template controls to an IDataModelAccessor, and caches what it finds.
 * ProcessChanges sets a flag while adapters run, so that UpdateInternal calls made by data sources
 * in that window do not submit a second time.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Web.UI
{
    [ParseChildren( 
        true )]
    [PersistChildren( 
        false )]
    [NonVisualControl]
    public sealed class DataManagerControl : Control
    {

        /// <summary>
        /// Keys for the four handler lists in the control's Events list. Only the identity of each
        /// object matters, so each is a plain new object.
        /// </summary>
        private static readonly object EventDataContextManagerCreating;
        private static readonly object EventDataContextManagerUpdating;
        private static readonly object EventDataContextManagerUpdated;
        private static readonly object EventDataContextManagerDisposing;

        /// <summary>
        /// Cache of resolved contexts, keyed by an IDataModelAccessor or, on the fallback path, by
        /// the requesting control itself.
        /// </summary>
        private HybridDictionary dataContexts;
        /// <summary>
        /// True only for the duration of a ProcessChanges call. UpdateInternal reads it to avoid
        /// submitting changes twice.
        /// </summary>
        private bool processingChanges;
        /// <summary>
        /// Read and written only through CanUpdate here. The constructor starts it at true.
        /// </summary>
        private bool canUpdate;
        /// <summary>
        /// These two strings are stored and returned as given; nothing in this class formats or
        /// checks them.
        /// </summary>
        private string attachmentUrlFormatString;
        private string odataServiceUrlFormatString;
        /// <summary>
        /// Null until first read through EnsureDataContextManager. OnUnload disposes it only if it
        /// was ever created.
        /// </summary>
        private DataContextManager dataContextManager;
        /// <summary>
        /// Registry of bound control adapters that ProcessChanges iterates. It is emptied on
        /// unload.
        /// </summary>
        private BoundControlManager boundControls;

        static DataManagerControl()
        {
            EventDataContextManagerCreating = new object();
            EventDataContextManagerDisposing = new object();
            EventDataContextManagerUpdating = new object();
            EventDataContextManagerUpdated = new object();
        }

        /// <summary>
        /// Starts with an empty adapter registry and an empty context cache. No manager exists yet.
        /// </summary>
        public DataManagerControl()
        {
            this.boundControls = new BoundControlManager();
            this.dataContexts = new HybridDictionary();
            this.canUpdate = true;
        }

        [Browsable( false )]
        [EditorBrowsable( EditorBrowsableState.Never )]
        public bool CanUpdate
        {
            get
            {
                return canUpdate;
            }
            set
            {
                canUpdate = value;
            }
        }

        [Browsable( false )]
        [EditorBrowsable( EditorBrowsableState.Never )]
        public string AttachmentUrlFormatString
        {
            get
            {
                return attachmentUrlFormatString;
            }
            set
            {
                attachmentUrlFormatString = value;
            }
        }

        [Browsable( false )]
        [EditorBrowsable( EditorBrowsableState.Never )]
        public string ODataServiceUrlFormatString
        {
            get
            {
                return odataServiceUrlFormatString;
            }
            set
            {
                odataServiceUrlFormatString = value;
            }
        }

        /// <summary>
        /// The first read raises DataContextManagerCreating and throws if no handler supplied a
        /// manager, so a handler must be attached before any code path reads this property.
        /// </summary>
        [Browsable( false )]
        [EditorBrowsable( EditorBrowsableState.Never )]
        internal DataContextManager DataContextManager
        {
            get
            {
                EnsureDataContextManager();
                return this.dataContextManager;
            }
        }

        internal BoundControlManager BoundControls
        {
            get
            {
                return this.boundControls;
            }
        }

        /// <summary>
        /// A handler must assign DataContextManager on the event args; otherwise the first read of
        /// the DataContextManager property throws.
        /// </summary>
        public event EventHandler<DataManagerControlEventArgs> DataContextManagerCreating
        {
            add
            {
                Events.AddHandler( EventDataContextManagerCreating, value );
            }
            remove
            {
                Events.RemoveHandler( EventDataContextManagerCreating, value );
            }
        }

        /// <summary>
        /// Setting Cancel on the args skips the submit entirely, and DataContextManagerUpdated is
        /// then not raised.
        /// </summary>
        public event EventHandler<DataManagerControlUpdateEventArgs> DataContextManagerUpdating
        {
            add
            {
                Events.AddHandler( EventDataContextManagerUpdating, value );
            }
            remove
            {
                Events.RemoveHandler( EventDataContextManagerUpdating, value );
            }
        }

        /// <summary>
        /// Raised after each submit that was not cancelled, carrying the caught exception or null.
        /// Setting ExceptionHandled suppresses the rethrow.
        /// </summary>
        public event EventHandler<DataManagerControlStatusEventArgs> DataContextManagerUpdated
        {
            add
            {
                Events.AddHandler( EventDataContextManagerUpdated, value );
            }
            remove
            {
                Events.RemoveHandler( EventDataContextManagerUpdated, value );
            }
        }

        /// <summary>
        /// Setting Cancel leaves the manager undisposed at unload, for example when its lifetime is
        /// owned elsewhere.
        /// </summary>
        public event EventHandler<DataManagerControlDisposeEventArgs> DataContextManagerDisposing
        {
            add
            {
                Events.AddHandler( EventDataContextManagerDisposing, value );
            }
            remove
            {
                Events.RemoveHandler( EventDataContextManagerDisposing, value );
            }
        }

        /// <summary>
        /// Calls HandleUpdate on every registered adapter, in the order GetBoundControlAdapters
        /// returns them. The finally resets the flag even when an adapter throws, so later
        /// UpdateInternal calls still submit.
        /// </summary>
        public void ProcessChanges( bool causesValidation )
        {
            try
            {
                this.processingChanges = true;

                ICollection adapters = this.boundControls.GetBoundControlAdapters();

                foreach(BoundControlAdapter adapter in adapters)
                {
                    adapter.HandleUpdate( causesValidation );
                }
            }
            finally
            {
                this.processingChanges = false;
            }
        }

        /// <summary>
        /// Compares controls by reference and updates only the first matching adapter. If no
        /// adapter wraps the control, nothing happens, but the flag is still set and reset.
        /// </summary>
        public void ProcessChanges( BoundControl control, bool causesValidation )
        {
            try
            {
                this.processingChanges = true;

                ICollection adapters = this.boundControls.GetBoundControlAdapters();

                foreach(BoundControlAdapter adapter in adapters)
                {
                    if( adapter.ControlInternal == control )
                    {
                        adapter.HandleUpdate( causesValidation );
                        break;
                    }
                }
            }
            finally
            {
                this.processingChanges = false;
            }
        }

        /// <summary>
        /// Non-recursive form: only adapters whose control's TemplateControl is exactly this one
        /// are updated.
        /// </summary>
        public void ProcessChanges( TemplateControl control, bool causesValidation )
        {
            ProcessChanges( control, causesValidation, false );
        }

        /// <summary>
        /// Updates each adapter whose control lives directly in the given template control or, when
        /// recursive is true, in any template control nested below it. Example: page P contains
        /// user control U. ProcessChanges(P, v, true) updates adapters in both P and U, while
        /// recursive false updates only those in P.
        /// </summary>
        public void ProcessChanges( TemplateControl control, bool causesValidation, bool recursive )
        {
            try
            {
                this.processingChanges = true;

                ICollection adapters = this.boundControls.GetBoundControlAdapters();

                foreach(BoundControlAdapter adapter in adapters)
                {
                    if( adapter.ControlInternal.TemplateControl == control || ( recursive == true && IsDescendantOrSelf( control, adapter.ControlInternal.TemplateControl ) ) )
                    {
                        adapter.HandleUpdate( causesValidation );
                    }
                }
            }
            finally
            {
                this.processingChanges = false;
            }
        }

        /// <summary>
        /// A null context makes Update call the parameterless SubmitChanges, so every pending
        /// change of the manager is submitted.
        /// </summary>
        [EditorBrowsable( EditorBrowsableState.Never )]
        public void Update()
        {
            Update( null );
        }

        /// <summary>
        /// Returns the instance that OnInit stored in Page.Items. The result is null when the
        /// control is not on a page or no instance has registered.
        /// </summary>
        public static DataManagerControl GetCurrent( Control control )
        {
            Guard.ArgumentNotNull( "control", control );

            Page page = control.Page;

            if( page != null )
            {
                return page.Items[typeof( DataManagerControl )] as DataManagerControl;
            }

            return null;
        }

        /// <summary>
        /// Climbs from the control via TemplateControl.Parent, and the first template control that
        /// implements IDataModelAccessor decides the result. That result comes from the cache or
        /// from GetDataContext(dataModel), and is cached only when non-null. An accessor whose
        /// DataModel is null yields null without trying the default context. If the climb reaches
        /// the Page without finding an accessor, the parameterless GetDataContext() result is
        /// cached under the control itself.
        /// </summary>
        internal DataContext GetDataContextInternal( Control control )
        {
            DataContext dataContext = null;

            // Reading the property first makes sure the manager exists, and throws before any
            // walking if no creating handler supplies one.
            DataContextManager dataContextManager = this.DataContextManager;

            Control current = control;

            while( current != null )
            {

                IDataModelAccessor dataModelAccessor = current.TemplateControl as IDataModelAccessor;

                if( dataModelAccessor != null )
                {
                    dataContext = this.dataContexts[ dataModelAccessor ] as DataContext;

                    if( dataContext == null )
                    {
                        DataModel dataModel = dataModelAccessor.DataModel;
                        if( dataModel != null )
                        {
                            dataContext = dataContextManager.GetDataContext( dataModel );

                            if( dataContext != null )
                            {
                                this.dataContexts[ dataModelAccessor ] = dataContext;
                            }
                        }

                    }

                    return dataContext;
                }

                // The page has already been tested as a possible accessor above, so the climb ends
                // here.
                if( current is Page )
                {
                    break;
                }

                // Jumps to the parent of the template control rather than of the current control,
                // skipping plain controls inside the same template.
                current = current.TemplateControl.Parent;
            }

            // Fallback entries are keyed per control, so two controls without an accessor each get
            // their own cache entry.
            dataContext = this.dataContexts[ control ] as DataContext;

            if( dataContext == null )
            {
                dataContext = dataContextManager.GetDataContext();

                if( dataContext != null )
                {
                    this.dataContexts[ control ] = dataContext;
                }
            }

            return dataContext;
        }

        /// <summary>
        /// Outside ProcessChanges, passes the given context to Update, which submits just that
        /// context, or everything when the context is null.
        /// </summary>
        internal void UpdateInternal( IEntityDataSource dataSource, DataContext dataContext )
        {
            // If we're processing changes, then the update is already being handled by one or more bound controls.  If we
            // let the datasources call the update to DataContextManager directly, we'll try to execute every change twice.

            if( this.processingChanges == false )
            {
                Update( dataContext );
            }
        }

        /// <summary>
        /// In design mode no registration happens, so GetCurrent returns null there.
        /// </summary>
        protected override void OnInit( EventArgs e )
        {
            base.OnInit( e );

            if( DesignMode == false )
            {
                Page page = Page;
                if( page != null )
                {
                    DataManagerControl dataManagerControl = ( DataManagerControl )page.Items[typeof( DataManagerControl )];
                    if( dataManagerControl != null )
                    {
                        throw ThrowUtilEx.WebDataManagerControlOnlyOneInstanceAllowed();
                    }

                    page.Items[typeof( DataManagerControl )] = this;
                }
            }
        }

        /// <summary>
        /// Order matters. Adapters are cleared first, then DataContextManagerDisposing may cancel
        /// disposal of a created manager, and last the page registration is removed.
        /// </summary>
        protected override void OnUnload( EventArgs e )
        {
            base.OnUnload( e );

            if( DesignMode == false )
            {
                this.boundControls.Clear();

                if( this.dataContextManager != null )
                {
                    DataManagerControlDisposeEventArgs args = new DataManagerControlDisposeEventArgs( this.dataContextManager );

                    OnDataContextManagerDisposing( args );
                    if( args.Cancel == false )
                    {
                        this.dataContextManager.Dispose();
                    }
                }

                if( Page != null )
                {
                    // Clearing the entry makes GetCurrent return null for the rest of this
                    // request.
                    Page.Items[typeof( DataManagerControl )] = null;
                }
            }
        }

        /// <summary>
        /// Raises Updating and, unless cancelled, submits either all changes or only the given
        /// context. Any exception is caught so that Updated fires whether or not the submit failed,
        /// and it is rethrown only if no handler set ExceptionHandled.
        /// </summary>
        private void Update( DataContext dataContext )
        {
            DataManagerControlUpdateEventArgs args = new DataManagerControlUpdateEventArgs();

            OnDataContextManagerUpdating( args );
            if( args.Cancel == false )
            {
                Exception exception = null;

                try
                {
                    // This property read is inside the try, so a missing manager from
                    // EnsureDataContextManager is also reported through Updated.
                    if( dataContext == null )
                    {
                        DataContextManager.SubmitChanges();
                    }
                    else
                    {
                        DataContextManager.SubmitChanges( new DataContext[] { dataContext } );
                    }
                }
                catch( Exception ex )
                {
                    exception = ex;
                }

                DataManagerControlStatusEventArgs statusEventArgs = new DataManagerControlStatusEventArgs( exception );
                OnDataContextManagerUpdated( statusEventArgs );

                if( exception != null && statusEventArgs.ExceptionHandled == false )
                {
                    throw exception;
                }
            }
        }

        /// <summary>
        /// Each raiser fetches the delegate stored under its key. A null delegate means no
        /// subscriber, and the raise is skipped.
        /// </summary>
        private void OnDataContextManagerCreating( DataManagerControlEventArgs e )
        {
            EventHandler<DataManagerControlEventArgs> eh = ( EventHandler<DataManagerControlEventArgs> )Events[EventDataContextManagerCreating];
            if( eh != null )
            {
                eh( this, e );
            }
        }

        private void OnDataContextManagerDisposing( DataManagerControlDisposeEventArgs e )
        {
            EventHandler<DataManagerControlDisposeEventArgs> eh = ( EventHandler<DataManagerControlDisposeEventArgs> )Events[EventDataContextManagerDisposing];
            if( eh != null )
            {
                eh( this, e );
            }
        }

        private void OnDataContextManagerUpdating( DataManagerControlUpdateEventArgs e )
        {
            EventHandler<DataManagerControlUpdateEventArgs> eh = ( EventHandler<DataManagerControlUpdateEventArgs> )Events[EventDataContextManagerUpdating];
            if( eh != null )
            {
                eh( this, e );
            }
        }

        private void OnDataContextManagerUpdated( DataManagerControlStatusEventArgs e )
        {
            EventHandler<DataManagerControlStatusEventArgs> eh = ( EventHandler<DataManagerControlStatusEventArgs> )Events[EventDataContextManagerUpdated];
            if( eh != null )
            {
                eh( this, e );
            }
        }

        /// <summary>
        /// Creates the manager at most once per control. If the creating handler leaves
        /// DataContextManager null, this throws and the field stays null, so the next read raises
        /// the event again.
        /// </summary>
        private void EnsureDataContextManager()
        {
            if( this.dataContextManager == null )
            {
                var args = new DataManagerControlEventArgs();

                OnDataContextManagerCreating( args );

                if( args.DataContextManager == null )
                {
                    throw ThrowUtilEx.WebDataManagerControlDataContextManagerRequired();
                }

                this.dataContextManager = args.DataContextManager;
            }
        }

        /// <summary>
        /// Climbs from child through the TemplateControl of each Parent until it meets parent
        /// (true) or a control with no parent (false); a null child returns false. Example: page P
        /// holds user control U, which holds V. IsDescendantOrSelf(P, V) steps V, U, P and returns
        /// true.
        /// </summary>
        private static bool IsDescendantOrSelf( TemplateControl parent, TemplateControl child )
        {
            while( child != null )
            {
                if( parent == child )
                {
                    return true;
                }

                Control childParent = child.Parent;

                if( childParent == null )
                {
                    break;
                }
                else
                {
                    child = childParent.TemplateControl;
                }

            }

            return false;
        }
    }
}
