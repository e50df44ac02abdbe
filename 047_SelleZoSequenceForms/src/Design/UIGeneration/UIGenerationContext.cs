using System;

namespace SelleZo.Sequence.Forms.Design.UIGeneration
{
	/// <summary>
	/// What a UI generator works on: the query (and, nested in it, the template and the property)
	/// it generates the markup of, and the naming container whose unique names it gives the
	/// controls it defines. A nested context (a template's, a property's) shares its parent's
	/// query, template and services.
	/// </summary>
	public sealed class UIGenerationContext : IServiceProvider
	{
		private readonly UIGenerationNamingContainer namingContainer;
		private readonly UIGenerationContext parent;
		private readonly IServiceProvider serviceProvider;
		private readonly QueryUIBuilder query;
		private readonly TemplateUIBuilder template;
		private readonly PropertyUIBuilder property;

		/// <summary>
		/// Creates the context of a query's generator.
		/// </summary>
		public UIGenerationContext(UIGenerationNamingContainer namingContainer, QueryUIBuilder query, IServiceProvider serviceProvider)
		{
			this.namingContainer = namingContainer;
			this.query = query;
			this.serviceProvider = serviceProvider;
		}

		/// <summary>
		/// Creates the context of a template's generator, within its query's context.
		/// </summary>
		public UIGenerationContext(UIGenerationNamingContainer namingContainer, TemplateUIBuilder template, UIGenerationContext parent)
		{
			this.namingContainer = namingContainer;
			this.template = template;
			this.query = template == null ? (parent == null ? null : parent.Query) : template.Query;
			this.parent = parent;
		}

		/// <summary>
		/// Creates the context of a property's generator, within its template's context.
		/// </summary>
		/// <summary>
		/// A property's context in its parent's naming container.
		/// </summary>
		public UIGenerationContext(PropertyUIBuilder property, UIGenerationContext parent)
			: this(parent == null ? null : parent.NamingContainer, property, parent)
		{
		}

		public UIGenerationContext(UIGenerationNamingContainer namingContainer, PropertyUIBuilder property, UIGenerationContext parent)
		{
			this.namingContainer = namingContainer;
			this.property = property;
			this.template = property == null ? (parent == null ? null : parent.Template) : property.Template;
			this.query = this.template == null ? (parent == null ? null : parent.Query) : this.template.Query;
			this.parent = parent;
		}

		public UIGenerationContext Parent
		{
			get { return parent; }
		}

		public UIGenerationNamingContainer NamingContainer
		{
			get { return namingContainer; }
		}

		public QueryUIBuilder Query
		{
			get { return query; }
		}

		public TemplateUIBuilder Template
		{
			get { return template; }
		}

		public PropertyUIBuilder Property
		{
			get { return property; }
		}

		/// <summary>
		/// Gets or sets the ID of the control a generator made for the context's item, for the
		/// generator that called it.
		/// </summary>
		public string GeneratedControlID
		{
			get;
			set;
		}

		/// <summary>
		/// Gives a control a name that no other name in the naming container has (the base name,
		/// else the base name with a number) and reserves it.
		/// </summary>
		public string DefineControl(string baseName)
		{
			IUIGenerationNameCreationService nameService =
				(IUIGenerationNameCreationService)GetService(typeof(IUIGenerationNameCreationService)) ?? new UIGenerationNameCreationService();

			string name = nameService.CreateName(namingContainer, baseName);
			if (namingContainer != null)
			{
				namingContainer.Add(name);
			}
			return name;
		}

		public object GetService(Type serviceType)
		{
			if (serviceProvider != null)
			{
				return serviceProvider.GetService(serviceType);
			}
			return parent == null ? null : parent.GetService(serviceType);
		}
	}
}
