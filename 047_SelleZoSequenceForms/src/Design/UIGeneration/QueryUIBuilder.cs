using System;
using System.Collections.Generic;
using System.Linq;
using SelleZo.Sequence.Data.Modeling;

namespace SelleZo.Sequence.Forms.Design.UIGeneration
{
	/// <summary>
	/// The UI generation settings of one query: its generator (the one chosen, else the default
	/// one for the query) and that generator's templates.
	/// </summary>
	public sealed class QueryUIBuilder
	{
		private readonly ModelUIBuilder model;
		private readonly EntityQuery entityQuery;
		private readonly QueryUIGenerationNode node;

		internal QueryUIBuilder(ModelUIBuilder model, EntityQuery entityQuery, QueryUIGenerationNode node)
		{
			this.model = model;
			this.entityQuery = entityQuery;
			this.node = node;
		}

		public ModelUIBuilder Model
		{
			get { return model; }
		}

		public IUIGenerationMetadataProvider Metadata
		{
			get { return model.Metadata; }
		}

		public EntityQuery EntityQuery
		{
			get { return entityQuery; }
		}

		/// <summary>
		/// Gets the query's name as the model names it.
		/// </summary>
		public string Name
		{
			get { return node.Name; }
		}

		public EntityQueryTypeKind TypeKind
		{
			get { return entityQuery.TypeKind; }
		}

		/// <summary>
		/// Gets or sets the generator of the query's UI; null sets back the default one.
		/// </summary>
		public IQueryUIGeneratorInfo GeneratorInfo
		{
			get
			{
				IQueryUIGeneratorInfo info = null;
				if (node.GeneratorId != Guid.Empty)
				{
					info = model.Metadata.GetQueryGenerator(node.GeneratorId);
				}
				return info ?? model.Metadata.GetDefaultQueryGenerator(entityQuery);
			}
			set
			{
				node.GeneratorId = value == null ? Guid.Empty : value.Id;
			}
		}

		/// <summary>
		/// Gets the templates of the query's generator.
		/// </summary>
		public IEnumerable<TemplateUIBuilder> Templates
		{
			get
			{
				IQueryUIGeneratorInfo info = this.GeneratorInfo;
				if (info == null || info.Templates == null)
				{
					return new TemplateUIBuilder[0];
				}
				return info.Templates.Select(t => GetTemplate(t.TemplateName)).ToList();
			}
		}

		/// <summary>
		/// Gets the template of the given name.
		/// </summary>
		public TemplateUIBuilder GetTemplate(string templateName)
		{
			TemplateUIGenerationNode templateNode;
			if (!node.Templates.TryGetValue(templateName, out templateNode))
			{
				templateNode = new TemplateUIGenerationNode();
				templateNode.Name = templateName;
				node.Templates.Add(templateName, templateNode);
			}
			return new TemplateUIBuilder(this, templateNode);
		}
	}
}
