/*
 * Declares a behavior applied with a provider to an entity container.
 */
using SelleZo.Sequence.Data.Modeling;

namespace SelleZo.Sequence.Linq;

public interface IEntityLoadOptionsBehavior
{
	void ApplyBehavior(IEntityProvider provider, EntityContainer container);
}
