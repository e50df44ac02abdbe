using System;
using System.Collections.Generic;
using System.Linq;
using SelleZo.Sequence.Data.Modeling;

namespace SelleZo.Sequence.Forms.Design.UIGeneration
{
	/// <summary>
	/// The UI generation settings of one template of a query's generator: whether it is
	/// generated, its generator and the properties of the query's element type generated in it.
	/// </summary>
	public sealed class TemplateUIBuilder
	{
		private readonly QueryUIBuilder query;
		private readonly TemplateUIGenerationNode node;

		internal TemplateUIBuilder(QueryUIBuilder query, TemplateUIGenerationNode node)
		{
			this.query = query;
			this.node = node;
		}

		public QueryUIBuilder Query
		{
			get { return query; }
		}

		public string Name
		{
			get { return node.Name; }
		}

		public bool Enabled
		{
			get { return node.Enabled; }
			set { node.Enabled = value; }
		}

		/// <summary>
		/// Gets the template of the query's generator that has this name, or null.
		/// </summary>
		public ITemplateUIGeneratorInfo GeneratorInfo
		{
			get
			{
				IQueryUIGeneratorInfo queryInfo = query.GeneratorInfo;
				if (queryInfo == null || queryInfo.Templates == null)
				{
					return null;
				}
				return queryInfo.Templates.FirstOrDefault(t => String.Equals(t.TemplateName, node.Name, StringComparison.OrdinalIgnoreCase));
			}
		}

		/// <summary>
		/// Gets the properties of the query's element type.
		/// </summary>
		public IEnumerable<PropertyUIBuilder> Properties
		{
			get
			{
				EntityType elementType = query.EntityQuery.ElementType;
				if (elementType == null)
				{
					return new PropertyUIBuilder[0];
				}
				return elementType.Members.Select(m => GetProperty(m.Name)).ToList();
			}
		}

		/// <summary>
		/// Gets the property of the given name; throws if the query's element type has none.
		/// </summary>
		public PropertyUIBuilder GetProperty(string propertyName)
		{
			EntityProperty entityProperty = query.EntityQuery.ElementType == null ? null : query.EntityQuery.ElementType.GetMember(propertyName);
			if (entityProperty == null)
			{
				throw new ArgumentException("The query '" + query.Name + "' has no property '" + propertyName + "'.", "propertyName");
			}

			PropertyUIGenerationNode propertyNode;
			if (!node.Properties.TryGetValue(propertyName, out propertyNode))
			{
				propertyNode = new PropertyUIGenerationNode();
				propertyNode.Name = propertyName;
				node.Properties.Add(propertyName, propertyNode);
			}
			return new PropertyUIBuilder(this, entityProperty, propertyNode);
		}
	}
}
