/*
 * Builds a new view for a form definition from a template description. Build creates the view
 * through the subclass's CreateInstance and names it. It then merges any data model files into the
 * design-time entity model and, for markup views, fills the markup from a content template whose
 * $token$ placeholders are expanded by FormViewTemplateContentProcessor. The context and content
 * processor exist only during one Build call and are cleared afterwards. The query-UI subclass
 * first runs a UI generator and passes its output to the template as a parameter.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Data.Modeling.Design;
using SelleZo.Sequence.Design.Forms;
using SelleZo.Sequence.Design.Web.UI.Extensions.Forms;
using SelleZo.Sequence.Forms.Core;
using SelleZo.Sequence.Forms.Design.UIGeneration;
using SelleZo.Sequence.Serialization;

namespace SelleZo.Sequence.Design.Web.UI.Extensions.Forms.Core
{
    abstract class FormViewTemplateBuilder
    {
        /// <summary>
        /// Source of the descriptive properties below; each property reads through to it on every
        /// access.
        /// </summary>
        RawFormViewTemplateBuilder rawBuilder;
        IDictionary parameters;

        FormViewTemplateBuilderContext context;
        FormViewTemplateContentProcessor contentProcessor;

        const string SystemDefaultViewName = "DefaultView";

        abstract protected FormViewTemplate CreateInstance();

        internal FormViewTemplateBuilder(RawFormViewTemplateBuilder rawBuilder)
        {
            this.rawBuilder = rawBuilder;
        }

        internal Guid Id { get { return this.rawBuilder.Id; } }
        internal string Name { get { return this.rawBuilder.Name; } }
        internal string DisplayName { get { return this.rawBuilder.DisplayName; } }
        internal string Description { get { return this.rawBuilder.Description; } }
        internal FormViewTemplateCompatibilityLevel Compatibility { get { return this.rawBuilder.Compatibility; } }
        internal string LargeIconPath { get { return this.rawBuilder.LargeIconPath; } }
        internal string ContentTemplatePath { get { return this.rawBuilder.ContentTemplatePath; } }
        internal string DataModelPath { get { return this.rawBuilder.DataModelPath; } }
        internal string EntityModelPath { get { return this.rawBuilder.EntityModelPath; } }
        internal Guid UIGeneratorId { get { return this.rawBuilder.UIGeneratorId; } }
        internal string DefaultViewName { get { return this.rawBuilder.DefaultViewName ?? SystemDefaultViewName; } }
        internal int Sequence { get { return this.rawBuilder.Sequence; } }
        /// <summary>
        /// Lazily copies the raw parameters into a Hashtable with case-insensitive keys, so $Title$
        /// and $title$ find the same entry; writes go only to the copy, which is discarded at the
        /// end of each Build.
        /// </summary>
        internal IDictionary Parameters
        {
            get
            {
                if (this.parameters == null)
                {
                    if (this.rawBuilder.Parameters == null)
                    {
                        this.parameters = new Hashtable(StringComparer.OrdinalIgnoreCase);
                    }
                    else
                    {
                        this.parameters = new Hashtable(this.rawBuilder.Parameters, StringComparer.OrdinalIgnoreCase);
                    }
                }

                return this.parameters;
            }
        }

        internal FormViewTemplateBuilderContext Context { get { return this.context; } }
        protected FormViewTemplateContentProcessor ContentProcessor { get { return this.contentProcessor; } }

        /// <summary>
        /// Context is assigned before the content processor is created because the processor's
        /// constructor reads Context. The view is added to the form's views only after
        /// initialization succeeds, and the finally block clears per-build state even when creation
        /// or initialization throws.
        /// </summary>
        internal void Build(FormViewTemplateBuilderContext context)
        {
            this.context = context;
            this.contentProcessor = new FormViewTemplateContentProcessor(this);
            try
            {
                var instance = this.CreateInstance();
                this.InitializeInstance(instance);
                context.FormDefinition.Template.Views.Add(instance);
                context.FormViewTemplate = instance;
            }
            finally
            {
                this.context = null;
                this.contentProcessor = null;
                this.parameters = null;
            }
        }

        virtual protected void InitializeInstance(FormViewTemplate view)
        {
            // The name is chosen first and copied into context.ViewName, so $viewname$ and
            // $queryname$ in the data model and markup files expand to the final name.
            view.Name = this.GetNewViewName();
            view.CompatibilityLevel = this.Compatibility;
            this.context.ViewName = view.Name;

            this.InitializeDataModel(view);
        }

        /// <summary>
        /// Runs only when both paths are set and both files exist with non-empty content; otherwise
        /// it does nothing and raises no error.
        /// </summary>
        virtual protected void InitializeDataModel(FormViewTemplate view)
        {
            string dataModelPath = this.DataModelPath;
            string entityModelPath = this.EntityModelPath;
            if (!string.IsNullOrEmpty(dataModelPath) && !string.IsNullOrEmpty(entityModelPath))
            {
                string dataModelXml = this.ContentProcessor.ProcessFileContent(dataModelPath);
                string entityModelXml = this.ContentProcessor.ProcessFileContent(entityModelPath);
                if (!string.IsNullOrEmpty(dataModelXml) && !string.IsNullOrEmpty(entityModelXml))
                {
                    var dataModel = this.DeserializeDataModel(dataModelXml);
                    dataModel.EntityModelFragment = entityModelXml;
                    this.context.DesignTimeEntityModelFactory.Merge(dataModel);
                }
            }
        }

        private EntityDataModel DeserializeDataModel(string xml)
        {
            EntityDataModel entityDataModel = null;
            using (StringReader stringReader = new StringReader(xml))
            {
                // Comments and whitespace are skipped, and with no XmlResolver the reader does not
                // fetch external resources the XML refers to.
                XmlReaderSettings settings = new XmlReaderSettings();
                settings.IgnoreComments = true;
                settings.IgnoreWhitespace = true;
                settings.XmlResolver = null;

                using (var reader = XmlReader.Create(stringReader, settings))
                { 
                    var serializer = new XmlWorkflowElementSerializer();
                    entityDataModel = (EntityDataModel)serializer.Deserialize(reader);
                }
            }

            return entityDataModel;
        }

        private void MergeDataModels(EntityDataModel model1, EntityDataModel model2)
        {
            model2.DataSources.Clear();
            foreach (var ds in model1.DataSources)
            {
                model2.DataSources.Add(ds);
            }

            model2.EntityModelFragment = model1.EntityModelFragment;
        }

        /// <summary>
        /// Delegates to FormViewTemplateDesignTimeHelper with the form definition, the name the
        /// caller left in the context, and DefaultViewName.
        /// </summary>
        private string GetNewViewName()
        {
            return FormViewTemplateDesignTimeHelper.GetNewViewName(this.context.FormDefinition, this.context.ViewName, this.DefaultViewName);
        }
    }

    class AspMarkupFormViewTemplateBuilder : FormViewTemplateBuilder
    {
        public AspMarkupFormViewTemplateBuilder(RawFormViewTemplateBuilder rawBuilder)
            : base(rawBuilder)
        {
        }

        protected override FormViewTemplate CreateInstance()
        {
            return new AspMarkupFormViewTemplate();
        }

        /// <summary>
        /// The base runs first, so the view name and data model exist before the markup expansion
        /// refers to them.
        /// </summary>
        protected override void InitializeInstance(FormViewTemplate view)
        {
            base.InitializeInstance(view);
            this.InitializeMarkup((AspMarkupFormViewTemplate)view);
        }

        /// <summary>
        /// A path that is set but names a missing file yields null markup, because
        /// ProcessFileContent returns null; only an empty path gets the bare control directive.
        /// </summary>
        virtual protected void InitializeMarkup(AspMarkupFormViewTemplate view)
        {
            string path = this.ContentTemplatePath;
            if (!string.IsNullOrEmpty(path))
            {
                view.Markup = this.ContentProcessor.ProcessFileContent(path);
            }
            else
            {
                view.Markup = "<%@ Control %>" + Environment.NewLine;
            }
        }
    }

    class QueryUIGeneratorBasedAspMarkupFormViewTemplateBuilder : AspMarkupFormViewTemplateBuilder
    {
        IQueryUIGeneratorInfo queryUIGeneratorInfo;

        public QueryUIGeneratorBasedAspMarkupFormViewTemplateBuilder(RawFormViewTemplateBuilder rawBuilder, IQueryUIGeneratorInfo queryUIGeneratorInfo)
            : base(rawBuilder)
        {
            this.queryUIGeneratorInfo = queryUIGeneratorInfo;
        }

        protected override void InitializeMarkup(AspMarkupFormViewTemplate view)
        {
            // Context.QueryUIBuilder must be assigned before Build. Its GeneratorInfo is saved
            // here and restored in finally, even if generation throws, so the shared builder is
            // left as found.
            QueryUIBuilder builder = this.Context.QueryUIBuilder;
            var knownGenerateInfo = builder.GeneratorInfo;
            try
            {
                builder.GeneratorInfo = this.queryUIGeneratorInfo;
                var context = new UIGenerationContext(new UIGenerationNamingContainer(), builder, this.Context.ServiceProvider);
                var htmlMarkup = this.queryUIGeneratorInfo.CreateGenerator().Generate(context);

                // The generated markup reaches the content template as the $uigenerationresult$
                // token and disappears when Build clears the parameters.
                this.Parameters["uigenerationresult"] = htmlMarkup;

                base.InitializeMarkup(view);
            }
            finally
            {
                builder.GeneratorInfo = knownGenerateInfo;
            }
        }
    }
}
