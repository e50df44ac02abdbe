/*
 * Describes one mapped member of an entity type as a set of read-only abstract facts: its owning
 * type and CLR member, its key, identity, version and generated flags, whether it can be inserted
 * or updated, its nullability and length, its data-source details, and its links to an association
 * or to a property it depends on. Concrete subclasses supply every value.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Reflection;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Data.Modeling
{
	/// <summary>
	/// The debugger shows each property by its Name, which makes the member lists of an EntityType
	/// easier to inspect.
	/// </summary>
	[DebuggerDisplay("Name={Name}")]
	public abstract class EntityProperty
	{
        public abstract string Name { get; }
        public abstract string DisplayName { get; }
        public abstract EntityType DeclaringType { get; }
        public abstract MemberInfo ClrMember { get; }
        public abstract Type ClrType { get; }
        public abstract bool IsPrimaryKey { get; }
        public abstract bool IsInsertable { get; }
        public abstract bool IsUpdatable { get; }
        public abstract bool IsAssociation { get; }
        public abstract bool IsSystem { get; }
        public abstract bool IsIdentity { get; }
        public abstract bool IsVersion { get; }
        public abstract bool IsGenerated { get; }
        public abstract bool IsPersistent { get; }
        public abstract bool IsComputed { get; }
        public abstract EntityTypeKind TypeKind { get; }
        public abstract bool Nullable { get; }
        public abstract string DefaultValueExpression { get; }
        public abstract EntityPropertySyncMode SyncMode { get; }
        public abstract string DataSourceType { get; }
        public abstract string DataSourceName { get; }
        public abstract string DataSourceExpression { get; }
        public abstract int MaxLength { get; }
        public abstract EntityProperty DependsOn { get; }
        public abstract EntityAssociation Association { get; }
	}
}
