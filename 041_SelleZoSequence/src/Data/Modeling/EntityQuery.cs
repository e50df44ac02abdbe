/*
 * Describes a named query in an entity container as abstract read-only metadata: the element type
 * it yields, its data source, its type and result kinds, its parameters, its authentication bypass
 * flag and its cache policy.
 */
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Reflection;

namespace SelleZo.Sequence.Data.Modeling
{
	[DebuggerDisplay("Name={Name}")]
	public abstract class EntityQuery
	{
        public abstract EntityContainer Container { get; }
        public abstract EntityName Name { get; }
        public abstract string DisplayName { get; }
        public abstract EntityType ElementType { get; }
        public abstract EntityDataSource DataSource { get; }
        public abstract MemberInfo ClrMember { get; }
        public abstract EntityQueryTypeKind TypeKind { get; }
        public abstract EntityQueryResultKind ResultKind { get; }
        public abstract bool IsReference { get; }
        public abstract EntityQuery ReferencedQuery { get; }
        public abstract bool IsParameterizable { get; }
        /// <summary>
        /// Exposed read-only, so callers can enumerate the parameters but cannot change the list.
        /// </summary>
        public abstract ReadOnlyCollection<EntityParameter> Parameters { get; }
        public abstract bool BypassAuthentication { get; }
        public abstract EntityQueryCachePolicy CachePolicy { get; }
	}
}
