using System;
using System.Linq;
using SelleZo.Sequence.Data.Modeling;
using SelleZo.Sequence.Data.Modeling.Design;

namespace SelleZo.Sequence.Forms.Design.UIGeneration
{
	/// <summary>
	/// The UI generation view of an entity model: its queries, each with the generator that
	/// builds its UI, the templates of that generator and the properties generated in each. The
	/// settings are kept by the model factory's <see cref="UIGenerationEntityModelInspector"/>,
	/// so writing the factory out saves them.
	/// </summary>
	public sealed class ModelUIBuilder
	{
		private readonly DesigntimeEntityModelFactory factory;
		private readonly IUIGenerationMetadataProvider metadata;
		private readonly UIGenerationEntityModelInspector inspector;
		private EntityModel model;

		private ModelUIBuilder(DesigntimeEntityModelFactory factory, IUIGenerationMetadataProvider metadata)
		{
			this.factory = factory;
			this.metadata = metadata;
			// Without an inspector in the factory the settings are kept for this builder only.
			this.inspector = factory.Inspectors == null ? null : factory.Inspectors.OfType<UIGenerationEntityModelInspector>().FirstOrDefault();
			if (this.inspector == null)
			{
				this.inspector = new UIGenerationEntityModelInspector();
			}
		}

		/// <summary>
		/// Creates the UI generation view of the factory's model, with the given generators.
		/// </summary>
		public static ModelUIBuilder Create(DesigntimeEntityModelFactory factory, IUIGenerationMetadataProvider metadata)
		{
			if (factory == null)
			{
				throw new ArgumentNullException("factory");
			}
			if (metadata == null)
			{
				throw new ArgumentNullException("metadata");
			}
			return new ModelUIBuilder(factory, metadata);
		}

		public IUIGenerationMetadataProvider Metadata
		{
			get { return metadata; }
		}

		public EntityModel Model
		{
			get
			{
				if (model == null)
				{
					model = factory.GetModel();
				}
				return model;
			}
		}

		/// <summary>
		/// Gets the query of the given name; throws if the model has none.
		/// </summary>
		public QueryUIBuilder GetQuery(string queryName)
		{
			EntityQuery query = this.Model.GetQuery(new EntityName(queryName));
			if (query == null)
			{
				throw new ArgumentException("The entity model has no query '" + queryName + "'.", "queryName");
			}

			QueryUIGenerationNode node;
			if (!inspector.Queries.TryGetValue(queryName, out node))
			{
				node = new QueryUIGenerationNode();
				node.Name = queryName;
				inspector.Queries.Add(queryName, node);
			}
			return new QueryUIBuilder(this, query, node);
		}
	}
}
