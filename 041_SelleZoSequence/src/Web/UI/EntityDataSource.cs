/*
 * Serves ASP.NET data-bound controls through one lazily created EntityDataSourceView. Nearly every
 * property, parameter collection, event and data operation here forwards to that view. View state
 * is persisted as a Pair of the control's own state and the view's state. On Init the control
 * subscribes to Page.LoadComplete to refresh its query parameter values, and on Unload it
 * unsubscribes and has the view release its data context.
 */
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Data.Modeling;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Web.UI
{
    /// <summary>
    /// Represents a data source that enables data binding using entity managers and visual reflection.
    /// </summary>
    [ParseChildren( 
        true )]
    [PersistChildren( 
        false )]
    [Designer( "SelleZo.Sequence.Web.UI.Design.EntityDataSourceDesigner, SelleZo.Sequence.Extensions.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1" )]
    [ToolboxBitmap( typeof( EntityDataSource ), "Toolbox.Bitmaps.EntityDataSource.png" )]
    public class EntityDataSource : DataSourceControl, IEntityDataSource, IAttributeAccessor
    {

        /// <summary>
        /// The one named view, which GetView accepts alongside the empty name and GetViewNames
        /// lists.
        /// </summary>
        private const string DefaultViewName = "DefaultView";
        /// <summary>
        /// Read-only list built on the first GetViewNames call and reused afterwards.
        /// </summary>
        private ICollection viewNames;
        /// <summary>
        /// Set only by the View getter. While it is null, SaveViewState, TrackViewState and
        /// OnUnload skip the view.
        /// </summary>
        private EntityDataSourceView view;

        public EntityDataSource()
        {
        }

        /// <summary>
        /// Like the properties below, this keeps no value on the control: get and set go through
        /// View, so even setting it creates the view.
        /// </summary>
        [DefaultValue( "" )]
        [RsCategoryEx( "CmControlCategoryData" )]
        public string QueryName
        {
            get
            {
                return View.QueryName;
            }
            set
            {
                View.QueryName = value;
            }
        }

        [DefaultValue( true )]
        [RsCategoryEx( "CmControlCategoryBehavior" )]
        public bool AutoPage
        {
            get
            {
                return View.AutoPage;
            }
            set
            {
                View.AutoPage = value;
            }
        }

        [DefaultValue( true )]
        [RsCategoryEx( "CmControlCategoryBehavior" )]
        public bool AutoSort
        {
            get
            {
                return View.AutoSort;
            }
            set
            {
                View.AutoSort = value;
            }
        }

        [DefaultValue( false )]
        [RsCategoryEx( "CmControlCategoryBehavior" )]
        public bool AutoGenerateWhereClause
        {
            get
            {
                return View.AutoGenerateWhereClause;
            }
            set
            {
                View.AutoGenerateWhereClause = value;
            }
        }

        [DefaultValue( false )]
        [RsCategoryEx( "CmControlCategoryBehavior" )]
        public bool AutoGenerateOrderByClause
        {
            get
            {
                return View.AutoGenerateOrderByClause;
            }
            set
            {
                View.AutoGenerateOrderByClause = value;
            }
        }

        [DefaultValue( true )]
        [RsCategoryEx( "CmControlCategoryBehavior" )]
        public virtual bool EnableInsert
        {
            get
            {
                return View.EnableInsert;
            }
            set
            {
                View.EnableInsert = value;
            }
        }

        [DefaultValue( true )]
        [RsCategoryEx( "CmControlCategoryBehavior" )]
        public virtual bool EnableUpdate
        {
            get
            {
                return View.EnableUpdate;
            }
            set
            {
                View.EnableUpdate = value;
            }
        }

        [DefaultValue( true )]
        [RsCategoryEx( "CmControlCategoryBehavior" )]
        public virtual bool EnableDelete
        {
            get
            {
                return View.EnableDelete;
            }
            set
            {
                View.EnableDelete = value;
            }
        }

        [DefaultValue( ( string ) null )]
        [Browsable( false )]
        [MergableProperty( false )]
        [PersistenceMode( PersistenceMode.InnerProperty )]
        [RsCategoryEx( "CmControlCategoryData" )]
        public ParameterCollection InsertParameters
        {
            get
            {
                return View.InsertParameters;
            }
        }

        [DefaultValue( ( string ) null )]
        [Browsable( false )]
        [MergableProperty( false )]
        [PersistenceMode( PersistenceMode.InnerProperty )]
        [RsCategoryEx( "CmControlCategoryData" )]
        public ParameterCollection UpdateParameters
        {
            get
            {
                return View.UpdateParameters;
            }
        }

        [DefaultValue( ( string ) null )]
        [Browsable( false )]
        [MergableProperty( false )]
        [PersistenceMode( PersistenceMode.InnerProperty )]
        [RsCategoryEx( "CmControlCategoryData" )]
        public ParameterCollection DeleteParameters
        {
            get
            {
                return View.DeleteParameters;
            }
        }

        [DefaultValue( "" )]
        [RsCategoryEx( "CmControlCategoryData" )]
        public string Where
        {
            get
            {
                return View.Where;
            }
            set
            {
                View.Where = value;
            }
        }

        [DefaultValue( ( string ) null )]
        [Browsable( false )]
        [MergableProperty( false )]
        [PersistenceMode( PersistenceMode.InnerProperty )]
        [RsCategoryEx( "CmControlCategoryData" )]
        public ParameterCollection WhereParameters
        {
            get
            {
                return View.WhereParameters;
            }
        }

        [DefaultValue( "" )]
        [RsCategoryEx( "CmControlCategoryData" )]
        public string OrderBy
        {
            get
            {
                return View.OrderBy;
            }
            set
            {
                View.OrderBy = value;
            }
        }

        [DefaultValue( ( string ) null )]
        [Browsable( false )]
        [MergableProperty( false )]
        [PersistenceMode( PersistenceMode.InnerProperty )]
        [RsCategoryEx( "CmControlCategoryData" )]
        public ParameterCollection OrderByParameters
        {
            get
            {
                return View.OrderByParameters;
            }
        }

        [DefaultValue( ( string ) null )]
        [Browsable( false )]
        [MergableProperty( false )]
        [PersistenceMode( PersistenceMode.InnerProperty )]
        [RsCategoryEx( "CmControlCategoryData" )]
        public ParameterCollection GroupByParameters
        {
            get
            {
                return View.GroupByParameters;
            }
        }

        [DefaultValue( ( string ) null )]
        [Browsable( false )]
        [MergableProperty( false )]
        [PersistenceMode( PersistenceMode.InnerProperty )]
        [RsCategoryEx( "CmControlCategoryData" )]
        public ParameterCollection OrderGroupsByParameters
        {
            get
            {
                return View.OrderGroupsByParameters;
            }
        }

        /// <summary>
        /// Maps onto the view's SelectNew rather than a property named Select. SelectParameters
        /// likewise maps to SelectNewParameters.
        /// </summary>
        [DefaultValue( "" )]
        [RsCategoryEx( "CmControlCategoryData" )]
        public string Select
        {
            get
            {
                return View.SelectNew;
            }
            set
            {
                View.SelectNew = value;
            }
        }

        [DefaultValue( ( string ) null )]
        [Browsable( false )]
        [MergableProperty( false )]
        [PersistenceMode( PersistenceMode.InnerProperty )]
        [RsCategoryEx( "CmControlCategoryData" )]
        public ParameterCollection SelectParameters
        {
            get
            {
                return View.SelectNewParameters;
            }
        }

        /// <summary>
        /// Builds the view on first use from this control and the current Context. If view state
        /// tracking has already begun, the new view starts tracking at once so later changes are
        /// saved; a view made before tracking is started by TrackViewState instead.
        /// </summary>
        internal EntityDataSourceView View
        {
            get
            {
                if( view == null )
                {
                    view = new EntityDataSourceView( this, DefaultViewName, Context );
                    if( IsTrackingViewState )
                    {
                        ( ( IStateManager ) view ).TrackViewState();
                    }
                }
                return view;
            }
        }

        /// <summary>
        /// Read from the view, and also returned by the explicit IEntityDataSource implementation
        /// below.
        /// </summary>
        internal EntityQuery QueryType
        {
            get
            {
                return View.QueryType;
            }
        }

        /// <summary>
        /// Event handlers are stored on the view rather than in this control's Events list, so
        /// subscribing to any of these creates the view.
        /// </summary>
        [RsDescriptionAttribute( "EntityDataSourceContextCreating" )]
        [RsCategoryAttribute( "Data" )]
        public event EventHandler<EntityDataSourceContextEventArgs> ContextCreating
        {
            add
            {
                View.ContextCreating += value;
            }
            remove
            {
                View.ContextCreating -= value;
            }
        }

        [RsDescriptionAttribute( "EntityDataSourceContextCreated" )]
        [RsCategoryAttribute( "Data" )]
        public event EventHandler<EntityDataSourceStatusEventArgs> ContextCreated
        {
            add
            {
                View.ContextCreated += value;
            }
            remove
            {
                View.ContextCreated -= value;
            }
        }

        [RsDescriptionAttribute( "EntityDataSourceContextDisposing" )]
        [RsCategoryAttribute( "Data" )]
        public event EventHandler<EntityDataSourceDisposeEventArgs> ContextDisposing
        {
            add
            {
                View.ContextDisposing += value;
            }
            remove
            {
                View.ContextDisposing -= value;
            }
        }

        [RsDescriptionAttribute( "EntityDataSourceSelecting" )]
        [RsCategoryAttribute( "Data" )]
        public event EventHandler<EntityDataSourceSelectEventArgs> Selecting
        {
            add
            {
                View.Selecting += value;
            }
            remove
            {
                View.Selecting -= value;
            }
        }

        [RsDescriptionAttribute( "EntityDataSourceSelected" )]
        [RsCategoryAttribute( "Data" )]
        public event EventHandler<EntityDataSourceStatusEventArgs> Selected
        {
            add
            {
                View.Selected += value;
            }
            remove
            {
                View.Selected -= value;
            }
        }

        [RsDescriptionAttribute( "EntityDataSourceInserting" )]
        [RsCategoryAttribute( "Data" )]
        public event EventHandler<EntityDataSourceInsertEventArgs> Inserting
        {
            add
            {
                View.Inserting += value;
            }
            remove
            {
                View.Inserting -= value;
            }
        }

        [RsDescriptionAttribute( "EntityDataSourceInserted" )]
        [RsCategoryAttribute( "Data" )]
        public event EventHandler<EntityDataSourceStatusEventArgs> Inserted
        {
            add
            {
                View.Inserted += value;
            }
            remove
            {
                View.Inserted -= value;
            }
        }

        [RsDescriptionAttribute( "EntityDataSourceUpdating" )]
        [RsCategoryAttribute( "Data" )]
        public event EventHandler<EntityDataSourceUpdateEventArgs> Updating
        {
            add
            {
                View.Updating += value;
            }
            remove
            {
                View.Updating -= value;
            }
        }

        [RsDescriptionAttribute( "EntityDataSourceUpdated" )]
        [RsCategoryAttribute( "Data" )]
        public event EventHandler<EntityDataSourceStatusEventArgs> Updated
        {
            add
            {
                View.Updated += value;
            }
            remove
            {
                View.Updated -= value;
            }
        }

        [RsDescriptionAttribute( "EntityDataSourceDeleted" )]
        [RsCategoryAttribute( "Data" )]
        public event EventHandler<EntityDataSourceStatusEventArgs> Deleted
        {
            add
            {
                View.Deleted += value;
            }
            remove
            {
                View.Deleted -= value;
            }
        }

        [RsDescriptionAttribute( "EntityDataSourceDeleting" )]
        [RsCategoryAttribute( "Data" )]
        public event EventHandler<EntityDataSourceDeleteEventArgs> Deleting
        {
            add
            {
                View.Deleting += value;
            }
            remove
            {
                View.Deleting -= value;
            }
        }

        /// <summary>
        /// These let code run the data operations directly, without a data-bound control, and each
        /// returns the view's result unchanged.
        /// </summary>
        public int Insert( IDictionary values )
        {
            return View.Insert( values );
        }

        public int Update( IDictionary keys, IDictionary values, IDictionary oldValues )
        {
            return View.Update( keys, values, oldValues );
        }

        public int Delete( IDictionary keys, IDictionary oldValues )
        {
            return View.Delete( keys, oldValues );
        }

        /// <summary>
        /// Hooks LoadComplete so that parameter values are taken after all Load handlers have run.
        /// Without a Page, no refresh is hooked.
        /// </summary>
        protected override void OnInit( EventArgs e )
        {
            base.OnInit( e );
            if( Page != null )
            {
                Page.LoadComplete += OnPageLoadComplete;
            }
        }

        /// <summary>
        /// Removes the handler added in OnInit, then releases the view's data context only if the
        /// view exists. Reading View here would create a view just to release it.
        /// </summary>
        protected override void OnUnload( EventArgs e )
        {
            base.OnUnload( e );
            if( Page != null )
            {
                Page.LoadComplete -= OnPageLoadComplete;
            }

            if( view != null )
            {
                view.ReleaseDataContextInternal();
            }
        }

        /// <summary>
        /// Expects the Pair written by SaveViewState, with First for the base state and Second for
        /// the view. When Second is null, the view is not touched, so it is created only when there
        /// is state to load. A null savedState is passed to the base as null.
        /// </summary>
        protected override void LoadViewState( object savedState )
        {
            if( savedState == null )
            {
                base.LoadViewState( null );
                return;
            }
            Pair pair = ( Pair ) savedState;
            base.LoadViewState( pair.First );
            if( pair.Second != null )
            {
                ( ( IStateManager ) View ).LoadViewState( pair.Second );
            }
        }

        /// <summary>
        /// Returns null when neither part has state, so an untouched control persists nothing. The
        /// view part is saved only if the view exists.
        /// </summary>
        protected override object SaveViewState()
        {
            Pair pair = new Pair();
            pair.First = base.SaveViewState();
            if( view != null )
            {
                pair.Second = ( ( IStateManager ) view ).SaveViewState();
            }
            if( pair.First == null && pair.Second == null )
            {
                return null;
            }
            return pair;
        }

        /// <summary>
        /// Starts tracking on an existing view. A view created later begins tracking in the View
        /// getter.
        /// </summary>
        protected override void TrackViewState()
        {
            base.TrackViewState();
            if( view != null )
            {
                ( ( IStateManager ) view ).TrackViewState();
            }
        }

        /// <summary>
        /// Accepts an empty name or DefaultView compared with OrdinalIgnoreCase, and throws for any
        /// other name. Example: "defaultview" returns View, while "Other" throws.
        /// </summary>
        protected override DataSourceView GetView( string viewName )
        {
            Guard.ArgumentNotNull( "viewName", viewName );

            if( viewName.Length != 0 && !string.Equals( viewName, DefaultViewName, StringComparison.OrdinalIgnoreCase ) )
            {
                throw ThrowUtilEx.EntityDataSourceInvalidViewNameParameter( ID, DefaultViewName, "viewName" );
            }

            return View;
        }

        /// <summary>
        /// Always a one-item list, since this source exposes a single view.
        /// </summary>
        protected override ICollection GetViewNames()
        {
            if( viewNames == null )
            {
                viewNames = new ReadOnlyCollection<string>( new string[] { DefaultViewName } );
            }
            return viewNames;
        }

        /// <summary>
        /// Re-evaluates the Where, OrderBy, GroupBy, OrderGroupsBy and Select parameters against
        /// the current context. ParameterCollection.UpdateValues raises ParametersChanged when a
        /// value differs, which can lead bound controls to select again. Insert, update and delete
        /// parameters are not refreshed here.
        /// </summary>
        private void OnPageLoadComplete( object sender, EventArgs e )
        {
            WhereParameters.UpdateValues( Context, this );
            OrderByParameters.UpdateValues( Context, this );
            GroupByParameters.UpdateValues( Context, this );
            OrderGroupsByParameters.UpdateValues( Context, this );
            SelectParameters.UpdateValues( Context, this );
        }

        /// <summary>
        /// Exposes the internal QueryType through IEntityDataSource without making it public.
        /// </summary>
        EntityQuery IEntityDataSource.QueryType
        {
            get
            {
                return QueryType;
            }
        }

        /// <summary>
        /// No attributes are stored, so every key yields null.
        /// </summary>
        string IAttributeAccessor.GetAttribute( string key )
        {
            return null;
        }

        /// <summary>
        /// The page parser passes markup attributes that match no property through
        /// IAttributeAccessor. Here StoreOriginalValuesInViewState and EnableObjectTracking, in any
        /// case, are accepted and ignored, so markup using them still parses. Any other key throws
        /// InvalidOperationException naming this type and the key.
        /// </summary>
        void IAttributeAccessor.SetAttribute( string key, string value )
        {
            if( string.Compare( key, "StoreOriginalValuesInViewState", StringComparison.OrdinalIgnoreCase ) != 0
                        && string.Compare( key, "EnableObjectTracking", StringComparison.OrdinalIgnoreCase ) != 0 )
            {
                throw new InvalidOperationException( string.Format(
                            CultureInfo.InvariantCulture,
                            "The type '{0}' does not have a public property named '{1}'.",
                            this.GetType(),
                            key ) );
            }
        }
    }
}
