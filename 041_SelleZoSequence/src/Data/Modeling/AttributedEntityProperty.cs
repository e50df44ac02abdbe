/*
 * Adapts one reflected property into an entity member, driven by the single EntityMemberAttribute
 * read in the constructor. That attribute is kept as its base type and also cast to its value and
 * relationship forms. Each value flag and setting below reads the value form, so it is false, null
 * or zero when that form is absent. The relationship object is built on first read and then
 * cached.
 */
using System;
using System.Reflection;
using SelleZo.Sequence.DataAnnotations;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Data.Modeling
{
	/// <summary>
	/// Entity member described by a property and its <see cref="EntityPropertyAttribute"/> (a value)
	/// or <see cref="EntityAssociationAttribute"/> (a relationship, created when first read since it
	/// looks up the related query).
	/// </summary>
	internal class AttributedEntityProperty : EntityProperty
	{
		private readonly AttributedEntityType declaringType;
		private readonly IReflectedProperty property;
		private readonly EntityMemberAttribute memberAttr;
		private readonly EntityPropertyAttribute propertyAttr;
		private readonly EntityAssociationAttribute associationAttr;
		/// <summary>
		/// Filled by Association on first read and reused afterwards; it stays null for a member
		/// without an association attribute.
		/// </summary>
		private EntityAssociation association;

		internal AttributedEntityProperty(AttributedEntityType declaringType, IReflectedProperty property)
		{
			this.declaringType = declaringType;
			this.property = property;
			// The "as" casts below leave a field null when the attribute is not of that form;
			// every null check in the getters relies on this.
			this.memberAttr = (EntityMemberAttribute)property.GetAttribute(typeof(EntityMemberAttribute));
			this.propertyAttr = this.memberAttr as EntityPropertyAttribute;
			this.associationAttr = this.memberAttr as EntityAssociationAttribute;
		}

		public override string Name
		{
			get { return this.property.Name; }
		}

		public override string DisplayName
		{
			get { return string.IsNullOrEmpty(this.memberAttr.DisplayName) ? this.Name : this.memberAttr.DisplayName; }
		}

		public override EntityType DeclaringType
		{
			get { return this.declaringType; }
		}

		public override MemberInfo ClrMember
		{
			get { return this.property.UnderlyingMember; }
		}

		public override Type ClrType
		{
			get { return this.property.PropertyType; }
		}

		public override bool IsPrimaryKey
		{
			get { return this.propertyAttr != null && this.propertyAttr.IsPrimaryKey; }
		}

		/// <summary>
		/// A value the store does not make itself (identity, version, generated or computed) and
		/// that is persisted; attachments count as values.
		/// </summary>
		public override bool IsInsertable
		{
			// For example, a persisted identity column gives false because IsIdentity is set. An
			// attachment-kind member gives true even with no property attribute, since the final
			// clause skips every other test.
			get { return (this.propertyAttr != null && this.IsPersistent && !this.IsIdentity && !this.IsVersion && !this.IsGenerated && !this.IsComputed) || this.TypeKind == EntityTypeKind.Attachment; }
		}

		public override bool IsUpdatable
		{
			// Mirrors IsInsertable, so any change to the insert rule also changes which members
			// are updated.
			get { return this.IsInsertable; }
		}

		public override bool IsAssociation
		{
			get { return this.associationAttr != null; }
		}

		public override bool IsSystem
		{
			get { return this.propertyAttr != null && this.propertyAttr.IsSystem; }
		}

		public override bool IsIdentity
		{
			get { return this.propertyAttr != null && this.propertyAttr.IsIdentity; }
		}

		public override bool IsVersion
		{
			get { return this.propertyAttr != null && this.propertyAttr.IsVersion; }
		}

		public override bool IsGenerated
		{
			get { return this.propertyAttr != null && this.propertyAttr.IsGenerated; }
		}

		public override bool IsPersistent
		{
			get { return this.propertyAttr != null && this.propertyAttr.IsPersistent; }
		}

		public override bool IsComputed
		{
			get { return this.propertyAttr != null && this.propertyAttr.IsComputed; }
		}

		/// <summary>
		/// The kind set on the attribute, else the kind of the member's type.
		/// </summary>
		public override EntityTypeKind TypeKind
		{
			// TypeKindSpecified tells an explicit kind apart from the enum's default; without it,
			// the kind comes from the CLR type.
			get { return this.memberAttr.TypeKindSpecified ? this.memberAttr.TypeKind : EntityTypeKindConverter.GetEntityTypeKind(this.ClrType); }
		}

		/// <summary>
		/// As set on the attribute, else whether the member's type takes null.
		/// </summary>
		public override bool Nullable
		{
			get
			{
				if (this.propertyAttr != null && this.propertyAttr.NullableSpecified)
					return this.propertyAttr.Nullable;

				// For example, int gives false, while int? and string give true.
				return !this.ClrType.IsValueType || TypeUtil.IsNullableType(this.ClrType);
			}
		}

		public override string DefaultValueExpression
		{
			get { return this.propertyAttr == null ? null : this.propertyAttr.DefaultValue; }
		}

		public override EntityPropertySyncMode SyncMode
		{
			// Association members get the enum's default value.
			get { return this.propertyAttr == null ? default(EntityPropertySyncMode) : this.propertyAttr.SyncMode; }
		}

		public override string DataSourceType
		{
			get { return this.propertyAttr == null ? null : this.propertyAttr.DataSourceType; }
		}

		/// <summary>
		/// The column name set on the attribute, else the member name.
		/// </summary>
		public override string DataSourceName
		{
			// For example, a property Title with no column name set maps to Title.
			get { return this.propertyAttr == null || string.IsNullOrEmpty(this.propertyAttr.DataSourceName) ? this.Name : this.propertyAttr.DataSourceName; }
		}

		public override string DataSourceExpression
		{
			get { return this.propertyAttr == null ? null : this.propertyAttr.DataSourceExpression; }
		}

		public override int MaxLength
		{
			// Zero for association members.
			get { return this.propertyAttr == null ? 0 : this.propertyAttr.MaxLength; }
		}

		public override EntityProperty DependsOn
		{
			// Looked up by name in the declaring type on every read; an empty name gives null
			// without a lookup.
			get { return this.propertyAttr == null || string.IsNullOrEmpty(this.propertyAttr.DependsOn) ? null : this.declaringType.GetMember(this.propertyAttr.DependsOn); }
		}

		public override EntityAssociation Association
		{
			get
			{
				// Testing associationAttr means value members never try to build a relationship
				// and keep returning null.
				if (this.association == null && this.associationAttr != null)
					this.association = new AttributedEntityAssociation(this, this.associationAttr);

				return this.association;
			}
		}
	}
}
