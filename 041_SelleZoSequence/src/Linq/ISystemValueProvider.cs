/*
 * Declares a provider that reports support for an entity property's value and yields it.
 */
using SelleZo.Sequence.Data.Modeling;

namespace SelleZo.Sequence.Linq;

public interface ISystemValueProvider
{
	bool IsSupported(EntityProperty member);
	object GetValue(EntityProperty member);
}
