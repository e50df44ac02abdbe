using SelleZo.Sequence.Data.Modeling.Emit;

namespace SelleZo.Sequence.Data.Modeling
{
	/// <summary>
	/// Builds entity models from the model definition (an <see cref="EntityModelBuilder"/>) a
	/// derived factory supplies. Each call builds a new model, so edits made to the definition in
	/// between are seen.
	/// </summary>
	public abstract class EntityModelFactory
	{
		private EntityDataModel dataModel;

		/// <summary>
		/// The data model the factory was made for; its data sources back the models' data sources.
		/// </summary>
		public EntityDataModel DataModel
		{
			get { return this.dataModel; }
		}

		protected internal abstract EntityModelBuilder CreateBuilder();

		/// <summary>
		/// Builds the model; the workspace (may be null) resolves the namespaces it imports.
		/// </summary>
		public EntityModel GetModel(IEntityModelWorkspace workspace)
		{
			var model = CreateBuilder().CreateModel(workspace);
			model.DataModel = this.dataModel;
			return model;
		}

		internal void SetDataModel(EntityDataModel dataModel)
		{
			this.dataModel = dataModel;
		}
	}
}
