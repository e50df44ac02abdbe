/*
 * Declares submitting or clearing changes across an array of entity contexts.
 */
namespace SelleZo.Sequence.Linq;

interface IEntityAdapter
{
	void SubmitChanges(IEntityContext[] changeSet);
	void ClearChanges(IEntityContext[] changeSet);
}
