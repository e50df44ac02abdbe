/*
 * Declares the untyped table counterpart: a context, attach, detach and change operations on
 * submit that take object.
 */
namespace SelleZo.Sequence.Linq;
public interface IEntityTable : IEntityQuery
{
	IEntityContext Context
	{
		get;
	}
	void Attach(object instance);
	void Detach(object instance);
	void InsertOnSubmit(object instance);
	void UpdateOnSubmit(object instance);
	void DeleteOnSubmit(object instance);
	void UpsertOnSubmit(object instance);
}
