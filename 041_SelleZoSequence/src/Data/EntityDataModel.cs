/*
 * Holds an entity-model XML fragment and namespace, and lazily parses the fragment into an
 * EntityModelFactory that is kept until the fragment changes. GetDefaultEntityModel asks that
 * factory for a model, passing the IEntityModelWorkspace from the workflow context's provider when
 * there is one. OnBeginEdit seeds an empty fragment with a skeleton container, and CloneTo copies
 * data sources, fragment and namespace onto another model. Persistence managers come from
 * EntityDataModelPersistenceManagerProvider built with default options.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Collections.Generic;
using System.Drawing.Design;
using System.Xml.Serialization;
using SelleZo.Sequence;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Data.Modeling;
using SelleZo.Sequence.Linq;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.Serialization;


namespace SelleZo.Sequence.Data
{
    [Designer( "SelleZo.Sequence.Design.Web.UI.Extensions.DataModel.EntityDataModelWebDesigner, SelleZo.Sequence.Extensions.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1", typeof( IWebDesigner ) )]
    [Serializable]
    [ValidationProvider( typeof( EntityDataModelValidationProvider ) )]
    public class EntityDataModel : DataModel, IPersistenceManagerProvider
    {
        /// <summary>
        /// Not serialized, so a deserialized model starts with no factory and rebuilds it from the
        /// fragment on first access.
        /// </summary>
        [NonSerialized]
        private EntityModelFactory entityModelFactory;

        public EntityDataModel()
        {
        }

        [IgnoreValidation]
        public override DataSourceDefinitionCollection DataSources
        {
            get { return base.DataSources; }
        }

        [IgnoreValidation]
        public override string EntityModelFragment
        {
            get { return base.EntityModelFragment; }
            set
            {
                base.EntityModelFragment = value;
                // Drops the cached factory so the next EntityModelFactory read parses the new
                // fragment.
                this.entityModelFactory = null;
            }
        }

        [IgnoreValidation]
        public virtual string EntityModelNamespace
        {
            // Yields an empty string when no namespace has been set.
            get { return Get( "EntityModelNamespace", String.Empty ); }
            set { Set( "EntityModelNamespace", value ); }
        }

        public EntityModelFactory EntityModelFactory
        {
            get
            {
                // Double-checked locking: the outer test skips the lock once a factory exists, and
                // the inner test stops two threads that both saw null from parsing twice.
                if( this.entityModelFactory == null )
                {
                    lock( this.SyncRoot )
                    {
                        if( this.entityModelFactory == null )
                        {
                            var fragment = this.EntityModelFragment;
                            // With an empty fragment no factory is built and null is returned, so
                            // GetDefaultEntityModel returns no model for it.
                            if( !String.IsNullOrEmpty( fragment ) )
                            {
                                this.entityModelFactory = XmlEntityModelFactory.FromXml( fragment );
                                // Links the new factory back to this model before it is published
                                // to other callers.
                                this.entityModelFactory.SetDataModel( this );
                            }
                        }
                    }
                }

                return this.entityModelFactory;
            }
        }

        internal EntityModel GetDefaultEntityModel()
        {
            // Stays null when there is no context or provider, and GetModel then receives a null
            // workspace.
            IEntityModelWorkspace workspace = null;
            WorkflowContext context = this.Context;
            if( context != null && context.Provider != null )
            {
                workspace = context.Provider.GetService<IEntityModelWorkspace>();
            }

            EntityModelFactory factory = this.EntityModelFactory;
            if( factory == null )
            {
                return null;
            }

            return factory.GetModel( workspace );
        }

        internal void CloneTo( EntityDataModel dataModel )
        {
            // Each source is cloned with Clone(true) and appended, so entries already in the
            // target are kept.
            foreach( DataSourceDefinition dataSource in this.DataSources )
            {
                dataModel.DataSources.Add( (DataSourceDefinition)dataSource.Clone( true ) );
            }

            // Going through the setter also clears the target's cached factory.
            dataModel.EntityModelFragment = this.EntityModelFragment;
            dataModel.EntityModelNamespace = this.EntityModelNamespace;
        }

        protected override void OnBeginEdit()
        {
            base.OnBeginEdit();
            // Seeds the fragment only when it is empty, so an existing model is never overwritten;
            // the setter call also resets the factory.
            if( String.IsNullOrEmpty( this.EntityModelFragment ) )
            {
                this.EntityModelFragment =
                    "\r\n<EntityModelFragment Version=\"1.0\" xmlns=\"http://pmnsoft.com/sequence/2010/11/data/modeling\">\r\n    <EntityContainer Namespace=\"" + (string)EntityNamespace.Self + "\">\r\n    </EntityContainer>\r\n</EntityModelFragment>\r\n";
            }
        }

        protected virtual IEnumerable<IPersistenceManager> GetPersistanceManagers()
        {
            EntityDataModelPersistenceManagerOptions options = new EntityDataModelPersistenceManagerOptions();
            var persistenceManagerProvider = new EntityDataModelPersistenceManagerProvider( this, options );
            // Returns the provider's deferred sequence, so no manager is built until the caller
            // enumerates it.
            var persistenceManager = persistenceManagerProvider.GetPersistenceManagers();

            return persistenceManager;
        }

        /// <summary>
        /// Explicit implementation forwards to the virtual method so subclasses can override what
        /// the interface returns.
        /// </summary>
        IEnumerable<IPersistenceManager> IPersistenceManagerProvider.GetPersistanceManagers()
        {
            return GetPersistanceManagers();
        }
    }
}
