/*
 * Finds form view templates on disk and turns them into the builders the designer offers. A
 * factory keeps one lazily created manager per compatibility level: V8, or V7 for any other value.
 * When a manager is constructed, it walks the System and then the Custom folders under its level's
 * template root. It reads every TemplateInfo.config into a RawFormViewTemplateBuilder keyed by its
 * ID and keeps that dictionary for its whole life. Each lookup wraps a raw entry in a query UI
 * generator based builder when the entry names a generator the metadata provider knows, and in a
 * plain markup builder otherwise; a helper also picks unique view names.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Compilation;
using System.Web.Hosting;
using System.Web.UI;
using System.Xml;
using System.Xml.Linq;
using SelleZo.Sequence.Activities.Page;
using SelleZo.Sequence.Activities.Xl;
using SelleZo.Sequence.Data.Modeling;
using SelleZo.Sequence.Forms.Activities;
using SelleZo.Sequence.Forms.Core;
using SelleZo.Sequence.Forms.Design.UIGeneration;
using SelleZo.Sequence.Forms.Design.UIGeneration.BusinessLogicProviders;
using SelleZo.Sequence.Forms.Design.UIGeneration.DefaultPageBlueprints;
using SelleZo.Sequence.Forms.Design.UIGeneration.DefaultXlBlueprints;
using SelleZo.Sequence.Forms.Design.UIGeneration.FormLayouts;
using SelleZo.Sequence.Forms.Design.UIGeneration.FormViews;
using SelleZo.Sequence.Forms.UI.Modeling;
using SelleZo.Sequence.Resources;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.UI.Composition;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Design.Web.UI.Extensions.Forms.Core
{
    /// <summary>
    /// Holds the shared managers; the private constructor means all access goes through the static
    /// members.
    /// </summary>
    internal sealed class FormViewTemplateBuilderManagerFactory
    {
        /// <summary>
        /// Each manager is built once per process and then reused, so templates added to disk after
        /// a level's first request are not seen by that manager.
        /// </summary>
        private static FormViewTemplateBuilderManager builderManagerV7;
        private static FormViewTemplateBuilderManager builderManagerV8;
        /// <summary>
        /// One lock guards both lazy fields, so each manager's construction, including its folder
        /// scan in Initialize, runs at most once.
        /// </summary>
        private static object lockObj = new object();

        private FormViewTemplateBuilderManagerFactory() {
        }

        private static FormViewTemplateBuilderManager BuilderManagerV7
        {
            get
            {
                // Checked outside the lock for the common already-built case and again inside it,
                // so two threads arriving together build only one manager.
                if (builderManagerV7 == null)
                {
                    lock (lockObj)
                    {
                        if (builderManagerV7 == null)
                        {
                            builderManagerV7 =
                                new FormViewTemplateBuilderManager(FormViewTemplateCompatibilityLevel.V7);
                        }
                    }
                }

                return builderManagerV7;
            }
        }

        private static FormViewTemplateBuilderManager BuilderManagerV8
        {
            get
            {
                if (builderManagerV8 == null)
                {
                    lock (lockObj)
                    {
                        if (builderManagerV8 == null)
                        {
                            builderManagerV8 =
                                new FormViewTemplateBuilderManager(FormViewTemplateCompatibilityLevel.V8);
                        }
                    }
                }

                return builderManagerV8;
            }
        }

        internal static FormViewTemplateBuilderManager GetBuilderManager(
            FormViewTemplateCompatibilityLevel compatibility)
        {
            return GetBuilderManager(compatibility.ToString());
        }

        internal static FormViewTemplateBuilderManager GetBuilderManager(string compatibility)
        {
            // Compares against the enum member name, so only the exact text "V8" selects the V8
            // manager; null, empty or any other text falls back to V7.
            if (compatibility == FormViewTemplateCompatibilityLevel.V8.ToString())
                return BuilderManagerV8;

            return BuilderManagerV7;
        }
    }

    internal class FormViewTemplateBuilderManager
    {
        private readonly FormViewTemplateCompatibilityLevel compatibility;
        private readonly string templatesVirtualPath;
        private static readonly XNamespace formTemplatesNs = "http://schemas.sellezo.com/sequence/2013/07/ux/formtemplates";
        /// <summary>
        /// ID of the template returned by the parameterless GetDefaultFormViewTemplateBuilder; if
        /// no template folder declares this ID, that call yields null.
        /// </summary>
        private static readonly Guid blankTemplateId = new Guid("ffaf5241-b34d-4b3d-8891-9daa9ddee74a");

        private IUIGenerationMetadataProvider uiGenerationMetadataProvider;
        /// <summary>
        /// Keyed by the ID read from each template's config; filled only by Initialize and not
        /// changed afterwards.
        /// </summary>
        private IDictionary<Guid, RawFormViewTemplateBuilder> formViewTemplateBuilders;

        internal FormViewTemplateBuilderManager(FormViewTemplateCompatibilityLevel compatibility)
        {
            // V7 uses the unsuffixed folder, while other levels append the enum name; for example,
            // V8 gives ~/Shared Resources/Components/Forms/ControlTemplatesV8/ViewTemplates/.
            templatesVirtualPath = (compatibility == FormViewTemplateCompatibilityLevel.V7)
                ? "~/Shared Resources/Components/Forms/ControlTemplates/ViewTemplates/"
                : "~/Shared Resources/Components/Forms/ControlTemplates" + compatibility + "/ViewTemplates/";
            this.compatibility = compatibility;

            // Must run after compatibility and templatesVirtualPath are set, because it picks the
            // metadata provider and the folders from them.
            Initialize();
        }

        internal FormViewTemplateBuilder GetDefaultFormViewTemplateBuilder()
        {
            return GetFormViewTemplateBuilder(blankTemplateId);
        }

        internal FormViewTemplateBuilder GetDefaultFormViewTemplateBuilder(EntityQuery query)
        {
            FormViewTemplateBuilder generator = null;

            // The query's default generator decides which template is used; with no default
            // generator, the result is null.
            IQueryUIGeneratorInfo queryUIGeneratorInfo = uiGenerationMetadataProvider.GetDefaultQueryGenerator(query);

            if (queryUIGeneratorInfo != null)
            {
                Guid generatorId = queryUIGeneratorInfo.Id;
                // Takes the first entry bound to that generator in dictionary enumeration order,
                // so if several templates share a generator, Sequence does not decide which one
                // wins.
                foreach (RawFormViewTemplateBuilder rawGenerator in GetFormViewTemplateGenerators())
                {
                    if (rawGenerator.UIGeneratorId == generatorId)
                    {
                        // This can still be a plain markup builder when the generator does not
                        // apply to the query.
                        generator = CreateApplicableFormViewTemplateGenerator(rawGenerator, query);
                        break;
                    }
                }
            }

            return generator;
        }

        internal FormViewTemplateBuilder GetDefaultFormViewTemplateBuilder(Guid formViewTemplateBuilderId,
            EntityQuery query)
        {
            FormViewTemplateBuilder generator = null;

            IQueryUIGeneratorInfo queryUIGeneratorInfo = uiGenerationMetadataProvider.GetDefaultQueryGenerator(query);

            if (queryUIGeneratorInfo != null)
            {
                Guid generatorId = queryUIGeneratorInfo.Id;
                RawFormViewTemplateBuilder rawGenerator;

                // The caller names the template here, and it is used only when it is bound to the
                // query's default generator; an unknown ID or a different generator gives null.
                if (formViewTemplateBuilders.TryGetValue(formViewTemplateBuilderId, out rawGenerator) &&
                    rawGenerator.UIGeneratorId == generatorId)
                {
                    generator = CreateApplicableFormViewTemplateGenerator(rawGenerator, query);
                }
            }

            return generator;
        }

        internal FormViewTemplateBuilder GetFormViewTemplateBuilder(Guid formViewTemplateBuilderId)
        {
            FormViewTemplateBuilder generator = null;
            RawFormViewTemplateBuilder rawGenerator;

            // An unknown ID returns null; a known entry can also give null when the metadata
            // provider does not find its generator ID.
            if (formViewTemplateBuilders.TryGetValue(formViewTemplateBuilderId, out rawGenerator))
            {
                generator = CreateFormViewTemplateGenerator(rawGenerator);
            }

            return generator;
        }

        internal IEnumerable<FormViewTemplateBuilder> GetApplicableFormViewTemplateBuilders(EntityQuery query)
        {
            var generators = new List<FormViewTemplateBuilder>();
            foreach (RawFormViewTemplateBuilder rawGenerator in GetFormViewTemplateGenerators())
            {
                // Templates without a generator are left out. Each remaining one becomes generator
                // based if its generator applies to the query and a plain markup builder
                // otherwise, so none is dropped for being inapplicable.
                if (rawGenerator.UIGeneratorId != Guid.Empty)
                {
                    FormViewTemplateBuilder generator = CreateApplicableFormViewTemplateGenerator(rawGenerator, query);
                    if (generator != null)
                    {
                        generators.Add(generator);
                    }
                }
            }

            // Sorted ascending by each builder's Sequence.
            return generators.OrderBy(ft => ft.Sequence);
        }

        internal IEnumerable<FormViewTemplateBuilder> GetFormViewTemplateBuilders(bool basedOnUIGenerator)
        {
            var generators = new List<FormViewTemplateBuilder>();
            foreach (RawFormViewTemplateBuilder rawGenerator in GetFormViewTemplateGenerators())
            {
                FormViewTemplateBuilder generator = null;
                // When basedOnUIGenerator is true, both generator-bound and plain templates are
                // returned; when false, only plain ones with an empty UIGeneratorId are returned.
                if (basedOnUIGenerator && rawGenerator.UIGeneratorId != Guid.Empty)
                {
                    generator = CreateFormViewTemplateGenerator(rawGenerator);
                }
                else if (rawGenerator.UIGeneratorId == Guid.Empty)
                {
                    generator = CreateFormViewTemplateGenerator(rawGenerator);
                }

                if (generator != null)
                {
                    generators.Add(generator);
                }
            }

            return generators.OrderBy(ft => ft.Sequence);
        }

        private FormViewTemplateBuilder CreateFormViewTemplateGenerator(RawFormViewTemplateBuilder rawGenerator)
        {
            FormViewTemplateBuilder generator = null;

            // A generator-bound entry becomes a builder only when the provider knows its ID;
            // otherwise null is returned, and the callers skip or pass on that null.
            if (rawGenerator.UIGeneratorId != Guid.Empty)
            {
                IQueryUIGeneratorInfo queryUIGeneratorInfo =
                    uiGenerationMetadataProvider.GetQueryGenerator(rawGenerator.UIGeneratorId);
                if (queryUIGeneratorInfo != null)
                {
                    generator = new QueryUIGeneratorBasedAspMarkupFormViewTemplateBuilder(rawGenerator,
                        queryUIGeneratorInfo);
                }
            }
            else
            {
                generator = new AspMarkupFormViewTemplateBuilder(rawGenerator);
            }

            return generator;
        }

        private FormViewTemplateBuilder CreateApplicableFormViewTemplateGenerator(RawFormViewTemplateBuilder rawGenerator,
            EntityQuery query)
        {
            // Unknown or inapplicable generators fall through to the plain markup builder, so this
            // method never returns null.
            if (rawGenerator.UIGeneratorId != Guid.Empty)
            {
                IQueryUIGeneratorInfo queryUIGeneratorInfo =
                    uiGenerationMetadataProvider.GetQueryGenerator(rawGenerator.UIGeneratorId);
                if (queryUIGeneratorInfo != null && queryUIGeneratorInfo.IsApplicable(query))
                {
                    return new QueryUIGeneratorBasedAspMarkupFormViewTemplateBuilder(rawGenerator,
                        queryUIGeneratorInfo);
                }
            }

            return new AspMarkupFormViewTemplateBuilder(rawGenerator);
        }

        private IEnumerable<RawFormViewTemplateBuilder> GetFormViewTemplateGenerators()
        {
            return formViewTemplateBuilders.Values;
        }

        private void Initialize()
        {
            // The provider is chosen per level, so generator lookups match the templates of that
            // same level.
            uiGenerationMetadataProvider =
                UIGenerationMetadataProviderFactory.GetProvider(this.compatibility);

            formViewTemplateBuilders = new Dictionary<Guid, RawFormViewTemplateBuilder>();

            // System is read before Custom, and entries are stored by ID through the indexer, so a
            // Custom template that declares a System template's ID replaces it; a missing root
            // folder is simply skipped.
            EnumerateTemplates(VirtualPathUtility.Combine(VirtualPathUtility.AppendTrailingSlash(this.templatesVirtualPath), "System"), true);
            EnumerateTemplates(VirtualPathUtility.Combine(VirtualPathUtility.AppendTrailingSlash(this.templatesVirtualPath), "Custom"), true);
        }

        private void EnumerateTemplates(string virtualPath, bool checkExists)
        {
            // checkExists is true only for the two root folders, because subfolders come from
            // GetDirectories and therefore exist.
            var di = new DirectoryInfo(HostingEnvironment.MapPath(virtualPath));

            if (checkExists && !di.Exists)
                return;

            // Any folder, root or nested, that holds a TemplateInfo.config becomes one template,
            // and the search still continues into its subfolders.
            FileInfo fi =
                di.GetFiles("TemplateInfo.config", SearchOption.TopDirectoryOnly).FirstOrDefault();
            if (fi != null)
            {
                using (fi.OpenText())
                {
                    XDocument templateDoc = null;

                    using (var reader = XmlReaderUtil.CreateSafeXmlReader(fi.FullName))
                    {
                        templateDoc = XDocument.Load(reader);
                    }

                    // The virtual folder path resolves the icon, and the physical folder path
                    // resolves the content, data model and entity model files, so relative paths
                    // start at the template's own folder.
                    RawFormViewTemplateBuilder rawGenerator =
                        CreateRawFormViewTemplateBuilder(templateDoc, virtualPath, di.FullName);
                    if (rawGenerator != null)
                    {
                        // A config without an ID is stored under Guid.Empty, and any later config
                        // without an ID overwrites it.
                        formViewTemplateBuilders[rawGenerator.Id] = rawGenerator;
                    }
                }
            }

            foreach (DirectoryInfo subDi in di.GetDirectories())
            {
                string gDiName = subDi.Name;
                // Folders whose names begin with an underscore, and everything below them, are not
                // searched.
                if (gDiName[0] != '_')
                    EnumerateTemplates(VirtualPathUtility.Combine(VirtualPathUtility.AppendTrailingSlash(virtualPath), gDiName), false);
            }
        }

        private RawFormViewTemplateBuilder CreateRawFormViewTemplateBuilder(XDocument templateDoc, string virtualPath,
            string physicalPath)
        {
            RawFormViewTemplateBuilder generator = null;

            try
            {
                // Without a TemplateData element in the templates namespace under the root, the
                // result is null and the folder is ignored; its child elements are matched by
                // local name alone.
                var templateNode = templateDoc.Document.Root.Element(formTemplatesNs + "TemplateData");
                if (templateNode != null)
                {
                    // Compatibility comes from the manager, not from the file.
                    generator = new RawFormViewTemplateBuilder {Compatibility = this.compatibility};
                    foreach (XElement node in templateNode.Elements())
                    {
                        // Unknown elements are ignored, and a repeated element overwrites the
                        // earlier value.
                        switch (node.Name.LocalName)
                        {
                            case "ID":
                                {
                                    // XmlConvert.ToGuid throws on text that is not a GUID; the
                                    // empty catch then ends parsing, and the builder is returned
                                    // with only the fields read so far.
                                    generator.Id = XmlConvert.ToGuid(node.Value);
                                    break;
                                }
                            case "Name":
                                {
                                    generator.Name = node.Value;
                                    break;
                                }
                            case "DisplayName":
                                {
                                    generator.DisplayName = node.Value;
                                    break;
                                }
                            case "Description":
                                {
                                    generator.Description = node.Value;
                                    break;
                                }
                            case "LargeIconPath":
                                {
                                    generator.LargeIconPath = ResolveVirtualPath(virtualPath, node.Value);
                                    break;
                                }
                            case "ContentTemplatePath":
                                {
                                    generator.ContentTemplatePath = ResolveLocalPath(physicalPath, node.Value);
                                    break;
                                }
                            case "DataModelPath":
                                {
                                    generator.DataModelPath = ResolveLocalPath(physicalPath, node.Value);
                                    break;
                                }
                            case "EntityModelPath":
                                {
                                    generator.EntityModelPath = ResolveLocalPath(physicalPath, node.Value);
                                    break;
                                }
                            case "UIGeneratorID":
                                {
                                    generator.UIGeneratorId = XmlConvert.ToGuid(node.Value);
                                    break;
                                }
                            case "DefaultViewName":
                                {
                                    generator.DefaultViewName = node.Value;
                                    break;
                                }
                            case "Sequence":
                                {
                                    // Parsed with XmlConvert, so "20" is accepted and "2.5" throws
                                    // like a bad GUID does.
                                    generator.Sequence = XmlConvert.ToInt32(node.Value);
                                    break;
                                }
                            default:
                                break;
                        }
                    }
                }
            }
            catch
            {
            }

            return generator;
        }

        private static string ResolveLocalPath(string basePath, string path)
        {
            if (!String.IsNullOrEmpty(path))
            {
                // Path.Combine returns path unchanged when it is rooted; otherwise the path is
                // joined to the template's physical folder.
                return System.IO.Path.Combine(basePath, path);
            }

            // An empty or missing value gives null rather than the folder path.
            return null;
        }
        private static string ResolveVirtualPath(string baseVirtualPath, string virtualPath)
        {
            if (!String.IsNullOrEmpty(virtualPath))
            {
                // A relative value such as Images/icon.png becomes <template
                // folder>/Images/icon.png, while an absolute URI is kept exactly as given.
                var uri = new Uri(virtualPath, UriKind.RelativeOrAbsolute);
                if (!uri.IsAbsoluteUri)
                {
                    return VirtualPathUtility.Combine(VirtualPathUtility.AppendTrailingSlash(baseVirtualPath), virtualPath);
                }
                else
                {
                    return virtualPath;
                }
            }

            return null;
        }
    }

    /// <summary>
    /// Plain data read from one TemplateInfo.config; the parser never sets Parameters, so it stays
    /// null unless other code assigns it.
    /// </summary>
    internal class RawFormViewTemplateBuilder
    {
        internal Guid Id { get; set; }
        internal string Name { get; set; }
        internal string DisplayName { get; set; }
        internal string Description { get; set; }
        internal FormViewTemplateCompatibilityLevel Compatibility { get; set; }
        internal string LargeIconPath { get; set; }
        internal string ContentTemplatePath { get; set; }
        internal string DataModelPath { get; set; }
        internal string EntityModelPath { get; set; }
        internal Guid UIGeneratorId { get; set; }
        internal string DefaultViewName { get; set; }
        internal int Sequence { get; set; }
        internal Hashtable Parameters { get; set; }
    }

    // This is a helper side utility
    internal class FormViewTemplateDesignTimeHelper
    {
        internal static string GetNewViewName(IFormDefinition form, string proposedName, string defaultViewName)
        {
            // A proposed name takes priority over the template default, and either one is returned
            // as is when no existing view already has that name, ignoring case.
            var viewName = proposedName;
            if (String.IsNullOrEmpty(proposedName))
            {
                viewName = defaultViewName;
            }

            if (!String.IsNullOrEmpty(viewName))
            {
                // Checks whether the template has no views or it doesn't have a view that specified
                if ((form.Template.Views.Count == 0) ||
                    (!form.Template.Views.Any(
                        v => v.Name.Equals(viewName, StringComparison.InvariantCultureIgnoreCase))))
                {
                    return viewName;
                }
            }

            // The template default view name specified but already exists in the form so we need to make sure that the view has a unique name.
            viewName = "View";
            // Fallback name: View followed by one more than the largest number already used after
            // a View prefix. For example, views View1, view3 and Main give 3, so View4; with no
            // views, DefaultIfEmpty gives 0, so View1.
            int index = form.Template.Views
                .Select(v =>
                {
                    int viewIndex = 0;
                    if (!String.IsNullOrEmpty(v.Name))
                    {
                        if (v.Name.StartsWith(viewName, StringComparison.InvariantCultureIgnoreCase))
                        {
                            // Names such as Viewer or plain View fail the parse and count as 0.
                            if (Int32.TryParse(v.Name.Substring(viewName.Length), out viewIndex))
                            {
                            }
                        }
                    }

                    return viewIndex;
                }).
                DefaultIfEmpty().
                Max();

            return String.Format(CultureInfo.InvariantCulture, viewName + "{0}", ++index);
        }
    }
}
