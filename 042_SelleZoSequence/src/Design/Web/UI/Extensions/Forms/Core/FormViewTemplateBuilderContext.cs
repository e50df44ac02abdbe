/*
 * Carries the state shared by one view build. The form definition, entity model factory and
 * service provider are fixed at construction; the query UI builder, view name and resulting view
 * can be changed during the build.
 */
using System;
using SelleZo.Sequence.Data.Modeling.Design;
using SelleZo.Sequence.Forms.Core;
using SelleZo.Sequence.Forms.Design.UIGeneration;

namespace SelleZo.Sequence.Design.Web.UI.Extensions.Forms.Core
{
    class FormViewTemplateBuilderContext
    {
        IFormDefinition formDefinition;
        DesigntimeEntityModelFactory designTimeEntityModelFactory;

        IServiceProvider serviceProvider;

        QueryUIBuilder queryUIBuilder;

        string viewName;

        FormViewTemplate formViewTemplate;

        internal FormViewTemplateBuilderContext(IFormDefinition formDefinition, DesigntimeEntityModelFactory designTimeEntityModelFactory, IServiceProvider serviceProvider)
        {
            this.formDefinition = formDefinition;
            this.designTimeEntityModelFactory = designTimeEntityModelFactory;
            this.serviceProvider = serviceProvider;
        }

        internal IFormDefinition FormDefinition { get { return this.formDefinition; } }
        internal DesigntimeEntityModelFactory DesignTimeEntityModelFactory { get { return this.designTimeEntityModelFactory; } }
        internal IServiceProvider ServiceProvider { get { return this.serviceProvider; } }

        internal QueryUIBuilder QueryUIBuilder
        {
            get { return this.queryUIBuilder; }
            set { this.queryUIBuilder = value; }
        }

        /// <summary>
        /// Holds the name the caller proposes before the build; InitializeInstance then overwrites
        /// it with the chosen name, which the content processor's tokens read.
        /// </summary>
        internal string ViewName
        {
            get { return this.viewName; }
            set { this.viewName = value; }
        }

        /// <summary>
        /// Set by Build to the view it created and added to the form.
        /// </summary>
        internal FormViewTemplate FormViewTemplate
        {
            get { return this.formViewTemplate; }
            set { this.formViewTemplate = value; }
        }
    }
}
