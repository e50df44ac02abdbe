/*
 * Discovers activity templates once, when the singleton is first created, by walking the System
 * and then the Custom folders under the template virtual path and reading each folder's
 * TemplateInfo.config. Each parsed TemplateData element becomes an ActivityTemplateBuilderInfo,
 * stored in a dictionary keyed by template Id. Callers then list that metadata or get a fresh
 * ActivityTemplateBuilder for one Id. Bad XML or invalid template data is traced and skipped, so
 * one broken template never stops the scan.
 */
namespace SelleZo.Sequence.AppStudio.Templating
{
    using SelleZo.Sequence.ComponentModel;
    using SelleZo.Sequence.Diagnostics;
    using SelleZo.Sequence.Utility;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Web;
    using System.Web.Hosting;
    using System.Xml;
    using System.Xml.Linq;

    internal class ActivityTemplateBuilderManager
    {
        /// <summary>
        /// TemplateData is looked up in this namespace only, so a config whose root uses another
        /// namespace yields no template.
        /// </summary>
        private static readonly XNamespace templateNs = "http://schemas.vendor.example/sequence/2013/07/templates/activities";
        private static readonly string templatesVirtualPath = "~/Shared Resources/Components/Workflows/ActivityTemplates/";
        /// <summary>
        /// Built eagerly, so the whole folder scan runs the first time the class is touched.
        /// </summary>
        private static ActivityTemplateBuilderManager instance = new ActivityTemplateBuilderManager();

        /// <summary>
        /// Keyed by template Id; a later template with the same Id replaces an earlier one.
        /// </summary>
        private IDictionary<Guid, ActivityTemplateBuilderInfo> templateBuilders;

        private ActivityTemplateBuilderManager()
        {
            Initialize();
        }

        internal static ActivityTemplateBuilderManager Instance
        {
            get { return ActivityTemplateBuilderManager.instance; }
        }

        /// <summary>
        /// Returns a new builder wrapping the stored info on each call, or null when the Id is
        /// unknown.
        /// </summary>
        internal ActivityTemplateBuilder GetTemplateBuilder(Guid activityTemplateBuilderId)
        {
            ActivityTemplateBuilder templateBuilder = null;
            ActivityTemplateBuilderInfo templateBuilderInfo;

            if (templateBuilders.TryGetValue(activityTemplateBuilderId, out templateBuilderInfo))
            {
                templateBuilder = new ActivityTemplateBuilder(templateBuilderInfo);
            }

            return templateBuilder;
        }

        internal IEnumerable<ActivityTemplateBuilderInfo> GetTemplateBuilders()
        {
            // Exposes the dictionary's live value collection rather than a copy.
            return this.templateBuilders.Values;
        }

        private void Initialize()
        {
            this.templateBuilders = new Dictionary<Guid, ActivityTemplateBuilderInfo>();

            // System is scanned before Custom, so a Custom template that reuses a System Id
            // overwrites it.
            this.EnumerateTemplates(VirtualPathUtility.Combine(VirtualPathUtility.AppendTrailingSlash(templatesVirtualPath), "System"), true);
            this.EnumerateTemplates(VirtualPathUtility.Combine(VirtualPathUtility.AppendTrailingSlash(templatesVirtualPath), "Custom"), true);
        }

        private void EnumerateTemplates(string virtualPath, bool checkExists)
        {
            // The virtual path is mapped to a physical folder, which ties discovery to the hosting
            // environment.
            DirectoryInfo directory = new DirectoryInfo(HostingEnvironment.MapPath(virtualPath));

            // Only the two root folders may be absent; subfolders come from GetDirectories and so
            // are known to exist, which is why recursion passes false.
            if (checkExists && !directory.Exists)
            {
                return;
            }

            // A folder holds at most one template, and only a file directly in that folder counts.
            var fileInfo = directory.GetFiles("TemplateInfo.config", SearchOption.TopDirectoryOnly).FirstOrDefault();

            if (fileInfo != null)
            {
                using (fileInfo.OpenText())
                {
                    XDocument templateDoc = null;
                    try
                    {
                        using (XmlReader reader = XmlReaderUtil.CreateSafeXmlReader(fileInfo.FullName))
                        {
                            templateDoc = XDocument.Load(reader);
                        }
                    }
                    catch (XmlException error)
                    {
                        if (DiagnosticUtility.Designtime.ShouldTraceError)
                        {
                            DiagnosticUtility.Designtime.TraceErrorData(error);
                        }
                    }

                    var templateBuilder = templateDoc != null ? CreateRawTemplateBuilder(templateDoc, virtualPath, directory.FullName) : null;
                    if (templateBuilder != null)
                    {
                        this.templateBuilders[templateBuilder.Id] = templateBuilder;
                    }
                }
            }

            // Recursion runs whether or not this folder had a template, so templates can sit at
            // any depth.
            foreach (var dir in directory.GetDirectories())
            {
                string dirName = dir.Name;

                // Folders whose names start with an underscore are skipped along with everything
                // beneath them.
                if (dirName[0] != '_')
                {
                    this.EnumerateTemplates(VirtualPathUtility.Combine(VirtualPathUtility.AppendTrailingSlash(virtualPath), dirName), false);
                }
            }
        }

        /// <summary>
        /// Returns null rather than throwing for any problem, so EnumerateTemplates only has to
        /// check for null.
        /// </summary>
        private static ActivityTemplateBuilderInfo CreateRawTemplateBuilder(XDocument templateDoc, string virtualPath, string physicalPath)
        {
            ActivityTemplateBuilderInfo templateBuilderInfo = null;

            try
            {
                var templateDataElement = templateDoc.Document.Root.Element(templateNs + "TemplateData");

                if (templateDataElement != null)
                {
                    templateBuilderInfo = new ActivityTemplateBuilderInfo();

                    // Child elements are matched by local name only, unknown names are ignored,
                    // and a repeated element overwrites the earlier value.
                    foreach (XElement prop in templateDataElement.Elements())
                    {
                        switch (prop.Name.LocalName)
                        {
                            case "ID":
                                // XmlConvert.ToGuid throws on malformed text, and the catch below
                                // turns that into a rejected template.
                                templateBuilderInfo.Id = XmlConvert.ToGuid(prop.Value);
                                break;
                            case "Name":
                                templateBuilderInfo.Name = prop.Value;
                                break;
                            case "DisplayName":
                                templateBuilderInfo.DisplayName = prop.Value;
                                break;
                            case "Description":
                                templateBuilderInfo.Description = prop.Value;
                                break;
                            case "ActivityType":
                                templateBuilderInfo.ActivityType = ToType(prop.Value);
                                break;
                            case "ContentTemplatePath":
                                // Relative file paths resolve against the folder that holds
                                // TemplateInfo.config, not the site root.
                                templateBuilderInfo.ContentTemplatePath = ResolveLocalPath(physicalPath, prop.Value);
                                break;
                            case "Category":
                                templateBuilderInfo.Category = prop.Value;
                                break;
                            case "ForceDataSourceGeneration":
                                templateBuilderInfo.ForceDataSourceGeneration = ToBoolean(prop.Value);
                                break;
                            case "DiagramElementTemplateId":
                                templateBuilderInfo.DiagramElementTemplateId = XmlConvert.ToGuid(prop.Value);
                                break;
                            case "ToolboxImagePath":
                                templateBuilderInfo.ToolboxImagePath = ResolveLocalPath(physicalPath, prop.Value);
                                break;
                            case "ToolboxDescription":
                                templateBuilderInfo.ToolboxDescription = prop.Value;
                                break;
                        }
                    }
                }

                // Id, Name and ActivityType are the required fields; the rest may stay unset.
                if (templateBuilderInfo.Id == Guid.Empty)
                {
                    throw new InvalidOperationException(string.Format("The Id property of template at '{0}' is required.", virtualPath));
                }

                if (string.IsNullOrEmpty(templateBuilderInfo.Name))
                {
                    throw new InvalidOperationException(string.Format("The Name property of template at '{0}' is required.", virtualPath));
                }

                // ActivityType is null both when the element is missing and when Type.GetType
                // cannot resolve the name.
                if (templateBuilderInfo.ActivityType == null)
                {
                    throw new InvalidOperationException(string.Format("The ActivityType property value '{0}' of template at '{1}' is invalid", templateBuilderInfo.ActivityType, virtualPath));
                }

                var metadata = WfUtil.GetActivityMetadata(templateBuilderInfo.ActivityType);

                // The activity's metadata Guid string is parsed here, so a bad value there also
                // rejects the template.
                templateBuilderInfo.ActivityTypeId = new Guid(metadata.Guid);
            }
            catch (Exception error)
            {
                // Any failure above, from parsing to validation to metadata lookup, discards the
                // partly filled info.
                templateBuilderInfo = null;

                if (DiagnosticUtility.Designtime.ShouldTraceError)
                {
                    DiagnosticUtility.Designtime.TraceErrorData(error);
                }
            }

            return templateBuilderInfo;
        }

        private static string ResolveLocalPath(string basePath, string path)
        {
            // Path.Combine keeps a rooted path as given; for example, "icon.png" under folder
            // "D:\site\T\Foo" gives "D:\site\T\Foo\icon.png".
            return !string.IsNullOrEmpty(path)
                ? Path.Combine(basePath, path) : null;
        }

        private static string ResolveVirtualPath(string baseVirtualPath, string virtualPath)
        {
            if (!string.IsNullOrEmpty(virtualPath))
            {
                Uri ul = new Uri(virtualPath, UriKind.RelativeOrAbsolute);

                // For example, base "~/T/Foo" with "img/a.png" gives "~/T/Foo/img/a.png", and an
                // absolute URI is returned unchanged.
                return !ul.IsAbsoluteUri ? VirtualPathUtility.Combine(VirtualPathUtility.AppendTrailingSlash(baseVirtualPath), virtualPath)
                    : virtualPath;
            }

            return null;
        }

        private static Type ToType(string s)
        {
            // Type.GetType returns null rather than throwing when the name cannot be resolved.
            return !string.IsNullOrEmpty(s) ? Type.GetType(s) : null;
        }

        /// <summary>
        /// Empty text means false; a value neither parser accepts throws, and the caller then
        /// rejects the template.
        /// </summary>
        private static bool ToBoolean(string s)
        {
            if (string.IsNullOrEmpty(s))
            {
                return false;
            }

            bool value;

            // bool.TryParse takes "true" or "false" in any case; XmlConvert.ToBoolean adds the XML
            // forms "1" and "0".
            if (!bool.TryParse(s, out value))
            {
                value = XmlConvert.ToBoolean(s);
            }

            return value;
        }
    }
}
