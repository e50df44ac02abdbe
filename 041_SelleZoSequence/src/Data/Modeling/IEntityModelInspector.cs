/*
 * Declares builder hooks after load and before save, and a workspace mapping a namespace to its
 * container.
 */
using SelleZo.Sequence.Data.Modeling.Emit;

namespace SelleZo.Sequence.Data.Modeling;

interface IEntityModelInspector
{
	void OnAfterLoaded(EntityModelBuilder builder);
	void OnBeforeSave(EntityModelBuilder builder);
}

public interface IEntityModelWorkspace
{
	EntityContainer GetContainer(EntityNamespace ns);
}
