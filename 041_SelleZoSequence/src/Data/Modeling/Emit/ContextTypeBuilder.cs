/*
 * Turns the model builder's container into one reflected context type. A subclass supplies
 * CreateContext and four per-element hooks, and Build drives them in a fixed order. Build creates
 * the type in the container's namespace, adds the container, import and annotation attributes to
 * it, and then passes each query, data source, entity and query reference to its hook. The model
 * and workspace are set once in the constructor, and subclasses read them through the protected
 * properties.
 */
using System;

namespace SelleZo.Sequence.Data.Modeling.Emit
{
	/// <summary>
	/// Subclasses decide how each element becomes part of the context type; this class only fixes
	/// which hooks run and in what order.
	/// </summary>
	internal abstract class ContextTypeBuilder
	{
        #region Private Fields

        private EntityModelBuilder model;
		private IEntityModelWorkspace workspace;

        #endregion

        #region Constructors

        protected ContextTypeBuilder(EntityModelBuilder model, IEntityModelWorkspace workspace)
		{
			this.model = model;
			this.workspace = workspace;
        }

        #endregion

        #region Protected Properties
        
        /// <summary>
        /// Gets the <see cref="EntityModelBuilder"/> instance parent of the ContextTypeBuilder instance.
		/// </summary>
		protected EntityModelBuilder Model
		{
			get { return model; }
		}

		/// <summary>
		/// Gets the <see cref="IEntityModelWorkspace"/> instance parent of the ContextTypeBuilder instance.
		/// </summary>
		protected IEntityModelWorkspace Workspace
		{
			get { return workspace; }
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Must return a non-null type, because Build calls AddAttribute on the result right away.
        /// </summary>
        protected abstract IReflectedType CreateContext(EntityNamespace ns);

        protected abstract void BuildEntity(IReflectedType contextType, EntityTypeBuilder builder);

		protected abstract void BuildQuery(IReflectedType contextType, EntityQueryBuilder builder);

		protected abstract void BuildQueryReference(IReflectedType contextType, EntityQueryReferenceBuilder builder);

		protected abstract void BuildDataSource(IReflectedType contextType, EntityDataSourceBuilder builder);

        #endregion

        #region Public Methods

        internal IReflectedType Build()
		{
            IReflectedType result;
            // Every hook below receives this same instance, so all elements go into one context
            // type.
            result = CreateContext((EntityNamespace)Model.Container.Namespace);
			result.AddAttribute(model.Container.Attribute);
            foreach (EntityImportBuilder import in model.Imports)
                result.AddAttribute(import.Attribute);
            foreach (EntityAnnotationBuilder annotation in model.Annotations)
                result.AddAttribute(annotation.Attribute);
            // Hooks run in this sequence: all queries, then data sources, then entities, then
            // query references. A hook can therefore rely on every earlier group having already
            // been applied to the type.
            foreach (EntityQueryBuilder query in model.Container.Queries)
				BuildQuery(result, query);
			foreach (EntityDataSourceBuilder dataSource in model.Container.DataSources)
				BuildDataSource(result, dataSource);
            foreach (EntityTypeBuilder entity in model.Container.Entities)
				BuildEntity(result, entity);
            foreach (EntityQueryReferenceBuilder reference in model.Container.QueryReferences)
                BuildQueryReference(result, reference);
			return result;
        }

        #endregion
    }
}
