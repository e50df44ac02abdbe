namespace SelleZo.Sequence.Client.Models
{
	/// <summary>
	/// Adds the tree nodes of a model (an activity instance...) under the parent node.
	/// </summary>
	public interface IHierarchyProvider
	{
		void Populate(HierarchyItem parent, object model);
	}
}
