using System.Collections.ObjectModel;
using System.Diagnostics;

namespace SelleZo.Sequence.Data.Modeling
{
	/// <summary>
	/// Abstract relationship of an entity member to the rows of a related query, matched by key
	/// members on both sides.
	/// </summary>
	[DebuggerDisplay("Name={Name}")]
	public abstract class EntityAssociation
	{
		public abstract EntityName Name { get; }
		public abstract EntityProperty Member { get; }
		public abstract bool IsForeignKey { get; }
		public abstract ReadOnlyCollection<EntityProperty> KeyMembers { get; }
		public abstract EntityProperty DisplayMember { get; }
		public abstract EntityQuery RelatedQuery { get; }
		public abstract EntityProperty RelatedDisplayMember { get; }
		public abstract ReadOnlyCollection<EntityProperty> RelatedKeyMembers { get; }
		public abstract bool IsMany { get; }
		public abstract EntityVisibilityKind AttachmentVisibility { get; }
	}
}
