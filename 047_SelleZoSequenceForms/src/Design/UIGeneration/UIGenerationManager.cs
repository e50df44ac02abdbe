using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Data.Modeling.Design;

namespace SelleZo.Sequence.Forms.Design.UIGeneration
{
	/// <summary>
	/// Runs the UI generator of a query of the form's data model, of one of its templates or of one
	/// property in a template, and gives the markup it makes. The data model and the generators are
	/// the design surface's (<see cref="IDesignTimeDataModelProvider"/>,
	/// <see cref="IUIGenerationMetadataProvider"/>); the controls get names no component of the
	/// container has.
	/// </summary>
	internal static class UIGenerationManager
	{
		internal static string InvokeGenerator(string queryName, string templateName, string propertyName, IContainer container, IDesignerHost designerHost)
		{
			IDesignTimeDataModelProvider dataModelProvider = (IDesignTimeDataModelProvider)designerHost.GetService(typeof(IDesignTimeDataModelProvider));
			IUIGenerationMetadataProvider metadata = (IUIGenerationMetadataProvider)designerHost.GetService(typeof(IUIGenerationMetadataProvider));
			if (dataModelProvider == null || metadata == null)
			{
				return null;
			}

			EntityDataModel dataModel = dataModelProvider.GetDataModel(designerHost);
			var inspectors = new List<IDesigntimeEntityModelInspector>();
			inspectors.Add(new UIGenerationEntityModelInspector());
			var factory = new DesigntimeEntityModelFactory(dataModel, inspectors, designerHost);

			QueryUIBuilder query = ModelUIBuilder.Create(factory, metadata).GetQuery(queryName);
			UIGenerationNamingContainer namingContainer = container == null ? new UIGenerationNamingContainer() : new UIGenerationNamingContainer(container);
			UIGenerationContext context = new UIGenerationContext(namingContainer, query, designerHost);
			IUIGeneratorInfo generatorInfo = query.GeneratorInfo;

			if (!String.IsNullOrEmpty(templateName))
			{
				TemplateUIBuilder template = query.GetTemplate(templateName);
				context = new UIGenerationContext(namingContainer, template, context);
				generatorInfo = template.GeneratorInfo;

				if (!String.IsNullOrEmpty(propertyName))
				{
					PropertyUIBuilder property = template.GetProperty(propertyName);
					context = new UIGenerationContext(namingContainer, property, context);
					generatorInfo = property.GeneratorInfo;
				}
			}

			if (generatorInfo == null)
			{
				return null;
			}
			return generatorInfo.CreateGenerator().Generate(context);
		}
	}
}
