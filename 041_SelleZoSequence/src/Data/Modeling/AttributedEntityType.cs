/*
 * Builds an entity type from a reflected nested type. The constructor reads the
 * EntityTypeAttribute, names the type within the container's namespace, and collects every
 * property carrying an EntityMemberAttribute into an ordered list and a case-insensitive name
 * index. The filtered member views (persistent, key, system, associations) are recomputed from
 * that list on each read. DataSource is resolved on demand through the container, and
 * DisplayMember through GetMember.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using SelleZo.Sequence.DataAnnotations;
using SelleZo.Sequence.Linq;

namespace SelleZo.Sequence.Data.Modeling
{
	/// <summary>
	/// Entity type described by a nested type of the context and its <see cref="EntityTypeAttribute"/>;
	/// its members are the properties carrying an entity member attribute. A synthetic type based
	/// on <see cref="IDataRow"/> is a data table: its rows are <see cref="IDataRow"/> objects and
	/// the synthetic type only tells the entity apart (<see cref="ClrElementType"/>).
	/// </summary>
	internal class AttributedEntityType : EntityType
	{
		private readonly EntityContainer container;
		private readonly IReflectedType type;
		private readonly EntityTypeAttribute attribute;
		private readonly EntityName name;
		private readonly bool isDataTable;
		private readonly ReadOnlyCollection<EntityProperty> members;
		private readonly Dictionary<string, EntityProperty> membersByName;

		internal AttributedEntityType(EntityContainer container, IReflectedType type)
		{
			this.container = container;
			this.type = type;
			this.attribute = (EntityTypeAttribute)type.GetAttribute(typeof(EntityTypeAttribute));
			this.name = new EntityName(type.Name, container.Namespace);
			// Only the direct base type is checked. A type whose BaseType is null, such as an
			// interface, is treated as deriving from object and so is not a data table.
			this.isDataTable = typeof(IDataRow).IsAssignableFrom(((Type)type).BaseType ?? typeof(object));

			var list = new List<EntityProperty>();
			this.membersByName = new Dictionary<string, EntityProperty>(StringComparer.OrdinalIgnoreCase);
			foreach (var property in type.GetProperties())
			{
				if (property.GetAttribute(typeof(EntityMemberAttribute)) == null)
					continue;

				var entityProperty = new AttributedEntityProperty(this, property);
				list.Add(entityProperty);
				// The indexer overwrites, so when two member names differ only in case, the index
				// keeps the later one while both stay in Members.
				this.membersByName[entityProperty.Name] = entityProperty;
			}
			this.members = list.AsReadOnly();
		}

		public override EntityName Name
		{
			get { return this.name; }
		}

		public override EntityContainer Container
		{
			get { return this.container; }
		}

		public override Type ClrType
		{
			get { return this.isDataTable ? typeof(IDataRow) : this.type.UnderlyingType; }
		}

		public override Type ClrElementType
		{
			get { return this.type.UnderlyingType; }
		}

		public override EntityDataSource DataSource
		{
			// An empty or missing data source name gives null without asking the container.
			get { return string.IsNullOrEmpty(this.attribute.DataSource) ? null : this.container.GetDataSource(this.attribute.DataSource); }
		}

		public override bool IsDataTable
		{
			get { return this.isDataTable; }
		}

		public override ReadOnlyCollection<EntityProperty> Members
		{
			get { return this.members; }
		}

		public override EntityProperty DisplayMember
		{
			get { return string.IsNullOrEmpty(this.attribute.DisplayMember) ? null : GetMember(this.attribute.DisplayMember); }
		}

		public override ReadOnlyCollection<EntityProperty> PersistentMembers
		{
			// Each read builds a new list, so callers get a snapshot and repeated reads allocate.
			// Associations are left out of the persistent members even when they are marked
			// persistent.
			get { return this.members.Where(m => m.IsPersistent && !m.IsAssociation).ToList().AsReadOnly(); }
		}

		public override ReadOnlyCollection<EntityProperty> KeyMembers
		{
			get { return this.members.Where(m => m.IsPrimaryKey).ToList().AsReadOnly(); }
		}

		public override ReadOnlyCollection<EntityProperty> SystemMembers
		{
			get { return this.members.Where(m => m.IsSystem).ToList().AsReadOnly(); }
		}

		public override ReadOnlyCollection<EntityAssociation> Associations
		{
			get { return this.members.Where(m => m.IsAssociation).Select(m => m.Association).ToList().AsReadOnly(); }
		}

		/// <summary>
		/// Case-insensitive; null for an unknown name.
		/// </summary>
		public override EntityProperty GetMember(string name)
		{
			EntityProperty member;
			this.membersByName.TryGetValue(name, out member);
			return member;
		}
	}
}
