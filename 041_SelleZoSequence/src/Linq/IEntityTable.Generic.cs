/*
 * Declares a typed queryable table tied to a context, with attach, detach, and insert, update,
 * delete or upsert on submit.
 */
using System.Linq;

namespace SelleZo.Sequence.Linq;
public interface IEntityTable<T> : IQueryable<T>, IOrderedQueryable<T>
{
	IEntityContext Context
	{
		get;
	}
	void Attach(T instance);
	void Detach(T instance);
	void InsertOnSubmit(T instance);
	void UpdateOnSubmit(T instance);
	void DeleteOnSubmit(T instance);
	void UpsertOnSubmit(T instance);
}
