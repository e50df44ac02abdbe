using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using SelleZo.Sequence.DataAnnotations;

namespace SelleZo.Sequence.Data.Modeling
{
	/// <summary>
	/// Query described by a context member and its <see cref="EntityQueryAttribute"/>. A member with
	/// parameters (a method) makes a parameterizable query; a reference path makes a reference to a
	/// query of another container, whose element type, data source and parameters it shares. Element
	/// type and data source are looked up when first read, because the container builds its entity
	/// types after its queries.
	/// </summary>
	internal class AttributedEntityQuery : EntityQuery
	{
		private readonly EntityContainer container;
		private readonly IReflectedMember member;
		private readonly EntityQueryAttribute attribute;
		private readonly EntityName name;
		private ReadOnlyCollection<EntityParameter> parameters;
		private EntityQuery referencedQuery;

		internal AttributedEntityQuery(EntityContainer container, IReflectedMember member)
		{
			this.container = container;
			this.member = member;
			this.attribute = (EntityQueryAttribute)member.GetAttribute(typeof(EntityQueryAttribute));
			this.name = new EntityName(member.Name, container.Namespace);
		}

		public override EntityContainer Container
		{
			get { return this.container; }
		}

		public override EntityName Name
		{
			get { return this.name; }
		}

		public override string DisplayName
		{
			get { return string.IsNullOrEmpty(this.attribute.DisplayName) ? this.name.LocalName : this.attribute.DisplayName; }
		}

		public override EntityType ElementType
		{
			get
			{
				if (this.IsReference)
					return this.ReferencedQuery == null ? null : this.ReferencedQuery.ElementType;

				return string.IsNullOrEmpty(this.attribute.ElementType) ? null : this.container.GetEntity(this.attribute.ElementType);
			}
		}

		public override EntityDataSource DataSource
		{
			get
			{
				if (this.IsReference)
					return this.ReferencedQuery == null ? null : this.ReferencedQuery.DataSource;

				return string.IsNullOrEmpty(this.attribute.DataSource) ? null : this.container.GetDataSource(this.attribute.DataSource);
			}
		}

		public override MemberInfo ClrMember
		{
			get { return this.member.UnderlyingMember; }
		}

		public override EntityQueryTypeKind TypeKind
		{
			get { return this.attribute.TypeKind; }
		}

		public override EntityQueryResultKind ResultKind
		{
			get
			{
				switch (this.TypeKind)
				{
					case EntityQueryTypeKind.Table:
						return EntityQueryResultKind.Table;
					case EntityQueryTypeKind.LookupTable:
						return EntityQueryResultKind.LookupTable;
					default:
						return EntityQueryResultKind.List;
				}
			}
		}

		public override bool IsReference
		{
			get { return !string.IsNullOrEmpty(this.attribute.ReferencePath); }
		}

		/// <summary>
		/// Resolved through the model, so the path may name a query of an imported container.
		/// </summary>
		public override EntityQuery ReferencedQuery
		{
			get
			{
				if (this.referencedQuery == null && this.IsReference)
					this.referencedQuery = this.container.Model.GetQuery(new EntityName(this.attribute.ReferencePath));

				return this.referencedQuery;
			}
		}

		public override bool IsParameterizable
		{
			get
			{
				if (this.IsReference)
					return this.ReferencedQuery != null && this.ReferencedQuery.IsParameterizable;

				return this.member is IReflectedMethod;
			}
		}

		/// <summary>
		/// The parameters of the method member, without its return value; a reference has those of
		/// the query it refers to.
		/// </summary>
		public override ReadOnlyCollection<EntityParameter> Parameters
		{
			get
			{
				if (this.parameters == null)
				{
					if (this.IsReference && this.ReferencedQuery != null)
						return this.ReferencedQuery.Parameters;

					var list = new List<EntityParameter>();
					var method = this.member as IReflectedMethod;
					if (method != null)
					{
						foreach (var parameter in method.GetParameters())
						{
							list.Add(new AttributedEntityParameter(this, parameter));
						}
					}
					this.parameters = list.AsReadOnly();
				}

				return this.parameters;
			}
		}

		public override bool BypassAuthentication
		{
			get { return this.attribute.BypassAuthentication; }
		}

		public override EntityQueryCachePolicy CachePolicy
		{
			get { return new AttributedEntityQueryCachePolicy(this.attribute); }
		}
	}
}
