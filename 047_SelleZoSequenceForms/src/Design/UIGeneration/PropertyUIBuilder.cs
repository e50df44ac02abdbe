using System;
using SelleZo.Sequence.Data.Modeling;

namespace SelleZo.Sequence.Forms.Design.UIGeneration
{
	/// <summary>
	/// The UI generation settings of one property in a template: whether it is generated and its
	/// generator (the one chosen, else the template's default one for the property).
	/// </summary>
	public sealed class PropertyUIBuilder
	{
		private readonly TemplateUIBuilder template;
		private readonly EntityProperty entityProperty;
		private readonly PropertyUIGenerationNode node;

		internal PropertyUIBuilder(TemplateUIBuilder template, EntityProperty entityProperty, PropertyUIGenerationNode node)
		{
			this.template = template;
			this.entityProperty = entityProperty;
			this.node = node;
		}

		public TemplateUIBuilder Template
		{
			get { return template; }
		}

		public EntityProperty EntityProperty
		{
			get { return entityProperty; }
		}

		public string Name
		{
			get { return entityProperty.Name; }
		}

		public bool Enabled
		{
			get { return node.Enabled; }
			set { node.Enabled = value; }
		}

		/// <summary>
		/// Gets or sets the property's generator; null sets back the default one.
		/// </summary>
		public IPropertyUIGeneratorInfo GeneratorInfo
		{
			get
			{
				IUIGenerationMetadataProvider metadata = template.Query.Metadata;
				IPropertyUIGeneratorInfo info = null;
				if (node.GeneratorId != Guid.Empty)
				{
					info = metadata.GetPropertyGenerator(node.GeneratorId);
				}
				return info ?? metadata.GetDefaultPropertyGenerator(entityProperty, template.GeneratorInfo);
			}
			set
			{
				node.GeneratorId = value == null ? Guid.Empty : value.Id;
			}
		}
	}
}
