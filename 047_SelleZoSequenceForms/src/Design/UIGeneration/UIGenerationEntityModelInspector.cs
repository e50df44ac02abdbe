/*
 * Keeps per-query UI generation choices in an inspector section of the entity model XML. Loading
 * reads them into an in-memory tree of query, template and property nodes keyed by name, and
 * saving writes that tree back out. Loading walks the Query elements under UIGenerators and fills
 * Queries. Saving always writes a UIGenerators element but emits only nodes that carry something
 * to record, so queries, templates and properties left at their plain state disappear from the
 * output. The interface's OnLoad overload without an element does nothing.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using SelleZo.Sequence.Data.Modeling.Design;
using SelleZo.Sequence.Data.Modeling.Emit;

namespace SelleZo.Sequence.Forms.Design.UIGeneration
{
	public sealed class UIGenerationEntityModelInspector : IDesigntimeEntityModelInspector
	{
		/// <summary>
		/// Every element read or written uses this XML namespace, while attributes are unqualified.
		/// </summary>
		private static readonly XNamespace Ns = "http://galvirix.com/sequence/2010/11/data/modeling/design";

		/// <summary>
		/// Queries creates this lazily with case-insensitive keys, so query names that differ only
		/// by case collide.
		/// </summary>
		private IDictionary<string, QueryUIGenerationNode> queries;

		/// <summary>
		/// Initializes a new instance of the <see cref="UIGenerationEntityModelInspector"/> class.
		/// </summary>
		public UIGenerationEntityModelInspector() { }

		#region Intenral

		internal IDictionary< string, QueryUIGenerationNode> Queries
		{
			get
			{
				if (queries == null)
				{
					queries = new Dictionary<string, QueryUIGenerationNode>(StringComparer.OrdinalIgnoreCase);
				}

				return queries;
			}
		}

		#endregion

		#region Loading & Saving

		private void OnLoad(EntityModelBuilder builder, XElement inspectorElement)
		{
			// Needs a UIGenerators child element. Adding a query name that is already present
			// throws ArgumentException, and this includes names that differ only in case and
			// loading the same XML twice into one instance.
			foreach (var generatorElement in inspectorElement.Element(Ns + "UIGenerators").Elements(Ns + "Query"))
			{
				var queryNode = CreateQueryNode(generatorElement);

				Queries.Add(queryNode.Name, queryNode);
			}
		}

		private void OnSave(EntityModelBuilder builder, XElement inspectorElement)
		{
			var generatorsElement = new XElement(Ns + "UIGenerators");
			inspectorElement.Add(generatorsElement);

			if (queries != null) 
				PopulateQueryElements(generatorsElement);
		}

		private QueryUIGenerationNode CreateQueryNode(XElement queryElement)
		{
			var result = new QueryUIGenerationNode();

			// Unknown attributes are ignored and missing ones leave the node's values untouched. A
			// malformed Guid or bool value makes the cast throw FormatException.
			foreach (var att in queryElement.Attributes())
			{
				switch (att.Name.LocalName)
				{
					case "Name":
						result.Name = (string)att;
						break;
					case "GeneratorId":
						result.GeneratorId = (Guid)att;
						break;
				}
			}

			foreach (var templateElement in queryElement.Elements(Ns + "Template"))
			{
				var templateNode = CreateTemplateNode(templateElement);
				result.Templates.Add(templateNode.Name, templateNode);
			}

			return result;
		}

		private TemplateUIGenerationNode CreateTemplateNode(XElement templateElement)
		{
			var result = new TemplateUIGenerationNode();

			foreach (var att in templateElement.Attributes())
			{
				switch (att.Name.LocalName)
				{
					case "Name":
						result.Name = (string)att;
						break;
					case "Enabled":
						result.Enabled = (bool)att;
						break;
				}
			}

			foreach (var propertyElement in templateElement.Elements(Ns + "Property"))
			{
				var propertyNode = CreatePropertyNode(propertyElement);
				result.Properties.Add(propertyNode.Name, propertyNode);
			}

			return result;
		}

		private PropertyUIGenerationNode CreatePropertyNode(XElement propertyElement)
		{
			var result = new PropertyUIGenerationNode();

			foreach (var att in propertyElement.Attributes())
			{
				switch (att.Name.LocalName)
				{
					case "Name":
						result.Name = (string)att;
						break;
					case "GeneratorId":
						result.GeneratorId = (Guid)att;
						break;
					case "Enabled":
						result.Enabled = (bool)att;
						break;
				}
			}

			return result;
		}

		/// <summary>
		/// Each query is written with its Name, plus GeneratorId when that is not empty. The query
		/// element is kept only if it has a GeneratorId or at least one template element survives.
		/// For example, a query with an empty GeneratorId whose templates are all enabled and have
		/// nothing to record produces no Query element.
		/// </summary>
		private void PopulateQueryElements(XElement generatorElement)
		{
			foreach (var querySubNode in queries.Values)
			{
				var queryElement = new XElement(Ns + "Query",
					new XAttribute("Name", querySubNode.Name));

				if (querySubNode.GeneratorId != Guid.Empty)
				{
					queryElement.Add(new XAttribute("GeneratorId", querySubNode.GeneratorId));
				}

				if (!PopulateTemplateElements(querySubNode, queryElement) && querySubNode.GeneratorId == Guid.Empty)
				{
					queryElement = null;
				}

				if (queryElement != null)
				{
					generatorElement.Add(queryElement);
				}
			}
		}

		private bool PopulateTemplateElements(QueryUIGenerationNode node, XElement queryElement)
		{
			var hasTemplates = false;

			foreach (var templateSubNode in node.Templates.Values)
			{
				var templateElement = new XElement(Ns + "Template",
					new XAttribute("Name", templateSubNode.Name));

				// A disabled template is written with Enabled="false" and none of its properties.
				// An enabled template omits the Enabled attribute and is kept only when at least
				// one of its properties is written.
				if (!templateSubNode.Enabled)
				{
					templateElement.Add(new XAttribute("Enabled", templateSubNode.Enabled));
				}
				else if (!PopulatePropertyElements(templateSubNode, templateElement))
				{
					templateElement = null;
				}

				if (templateElement != null)
				{
					queryElement.Add(templateElement);
					hasTemplates = true;
				}
			}

			return hasTemplates;
		}

		private bool PopulatePropertyElements(TemplateUIGenerationNode template, XElement templateElement)
		{
			var hasProperties = false;

			foreach (var propertyNode in template.Properties.Values)
			{
				XElement propertyElement = null;

				// A disabled property writes only Name and Enabled="false" and drops any
				// GeneratorId. An enabled property is written only when its GeneratorId is not
				// empty, and otherwise it is left out.
				if (!propertyNode.Enabled)
				{
					propertyElement = new XElement(Ns + "Property", 
						new XAttribute("Name", propertyNode.Name),
						new XAttribute("Enabled", propertyNode.Enabled));
				}
				else if (propertyNode.GeneratorId != Guid.Empty)
				{
					propertyElement = new XElement(Ns + "Property", 
						new XAttribute("Name", propertyNode.Name),
						new XAttribute("GeneratorId", propertyNode.GeneratorId));
				}

				if (propertyElement != null)
				{
					templateElement.Add(propertyElement);
					hasProperties = true;
				}
			}

			return hasProperties;
		}
		#endregion

		#region IDesigntimeEntityModelInspector Members

		/// <summary>
		/// This overload has no XML to read, so it leaves Queries untouched.
		/// </summary>
		void IDesigntimeEntityModelInspector.OnLoad(EntityModelBuilder builder)
		{
		}

		void IDesigntimeEntityModelInspector.OnLoad(EntityModelBuilder builder, XElement inspectorNode)
		{
			OnLoad(builder, inspectorNode);
		}

		void SelleZo.Sequence.Data.Modeling.Design.IDesigntimeEntityModelInspector.OnSave(EntityModelBuilder builder, XElement inspectorNode)
		{
			OnSave(builder, inspectorNode);
		}

		#endregion


	}
}
