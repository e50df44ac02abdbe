/*
 * Serves one generated JavaScript file with the client-side diagram style and overlay setup. The
 * script is built once, on the first use of HandlerUrl or ProcessRequest. It draws on style files
 * on disk, template decorations, DiagramStyles.js resources embedded in activity assemblies and
 * per-activity overlay entries, and its content hash goes into the URL's d parameter.
 * ProcessRequest answers with the script or a 304, depending on the If-Modified-Since header,
 * under long public caching.
 */
namespace SelleZo.Sequence.Diagrams.Web
{
    using System;
    using System.IO;
    using System.Text;
    using System.Reflection;
    using System.Linq;
    using System.Web;
    using System.Web.Hosting;
    using SelleZo.Sequence.ComponentModel;
    using SelleZo.Sequence.Diagrams.Templating;
    using SelleZo.Sequence.Runtime;
    using SelleZo.Sequence.Security;
    using SelleZo.Sequence.Utility;
    using SelleZo.Sequence.Web.Utility;

    public sealed class WorkflowDiagramResourceHttpHandler : IHttpHandler
    {
        /// <summary>
        /// Set once by EnsureInitialized and never rebuilt, so later changes to style files or
        /// activity types are not reflected by this handler.
        /// </summary>
        private static bool initialized;
        private static readonly object initializationLock;
        private static string script;
        private static string scriptUrl;

        static WorkflowDiagramResourceHttpHandler()
        {
            initializationLock = new object();
        }

        /// <summary>
        /// The d value is derived from the script text, so a changed script gets a different URL
        /// and bypasses copies cached under the old one.
        /// </summary>
        internal static string HandlerUrl
        {
            get
            {
                EnsureInitialized();
                return scriptUrl;
            }
        }

        public bool IsReusable
        {
            get
            {
                return true;
            }
        }

        public void ProcessRequest(HttpContext context)
        {
            EnsureInitialized();

            context.Response.Clear();

            DateTime lastModified, expires;
            bool requiresData = IsExpired(context, out lastModified, out expires);

            var policy = context.Response.Cache;

            // Public, one-year caching that varies only by d works because the script for a given
            // d never changes.
            policy.SetCacheability(HttpCacheability.Public);
            policy.VaryByParams["d"] = true;
            policy.SetOmitVaryStar(true);
            policy.SetExpires(DateTime.Now + TimeSpan.FromDays(365));
            policy.SetValidUntilExpires(true);
            policy.SetLastModified(lastModified);

            if(requiresData)
            {
                context.Response.Clear();
                context.Response.ContentType = "text/javascript";
                context.Response.Write(script);
            }
            else
            {
                // A zero-length 304 tells the browser to use its cached copy.
                context.Response.StatusCode = 304;
                context.Response.StatusDescription = "Not Modified";
                context.Response.AddHeader("Content-Length", "0");
            }
        }

        /// <summary>
        /// Double-checked locking: the barrier makes the script and URL writes visible before
        /// another thread reads initialized as true.
        /// </summary>
        private static void EnsureInitialized()
        {
            if(!initialized)
            {
                lock(initializationLock)
                {
                    if(!initialized)
                    {
                        script = BuildScript();
                        scriptUrl = VirtualPathUtility.ToAbsolute("~/Shared Resources/Components/mxGraph/WorkflowDiagramResource.axd") + "?d=" + GuidUtil.StringToGuid(script).ToString("N");
                        System.Threading.Thread.MemoryBarrier();
                        initialized = true;
                    }
                }
            }
        }

        /// <summary>
        /// A missing header, or one that DateTime.TryParse rejects, counts as expired, with
        /// lastModified set one minute ago. Otherwise the copy expires a day after the header date.
        /// A header one hour old gives expires 23 hours ahead and false, hence a 304.
        /// </summary>
        private static bool IsExpired(HttpContext context, out DateTime lastModified, out DateTime expires)
        {
            string value = context.Request.Headers["If-Modified-Since"];

            if((string.IsNullOrEmpty(value) == true) || (DateTime.TryParse(value, out lastModified) == false))
            {
                lastModified = DateTime.Now.AddMinutes(-1);
                expires = lastModified.AddDays(1);
                return true;
            }

            expires = lastModified.AddDays(1);
            return (expires <= DateTime.Now);
        }

        /// <summary>
        /// Produces a self-invoking function taking mxGraph that defines initDecoratorResources on
        /// its prototype. Every part appended below becomes the body of that method, where this is
        /// the graph.
        /// </summary>
        private static string BuildScript()
        {
            StringBuilder builder = new StringBuilder();

            builder.AppendLine("(function(graph) {");
            builder.Append(@"   graph.prototype.initDecoratorResources = function(){
                var graph = this; ");

            using(SecurityManager.RevertToSelf())
            {
                // Only .js files directly in this folder are read, in the order GetFiles returns
                // them; a missing folder adds nothing.
                DirectoryInfo styleDirectoryInfo = new DirectoryInfo(HostingEnvironment.MapPath("~/Shared Resources/Components/mxGraph/js/Styles/"));

                if(styleDirectoryInfo.Exists == true)
                {
                    foreach(var styleFileInfo in styleDirectoryInfo.GetFiles("*.js", SearchOption.TopDirectoryOnly))
                    {
                        builder.AppendLine();

                        using(var reader = styleFileInfo.OpenText())
                        {
                            builder.Append(reader.ReadToEnd());
                        }
                    }
                }
            }

            builder.AppendLine();

            foreach(var templateInfo in DiagramElementTemplateBuilderManager.Instance.GetTemplateBuilders())
            {
                builder.Append(DiagramElementTemplateBuilderManager.Instance.GetTemplateBuilder(templateInfo.Id).GetDecoration());
            }

            // Materialized once because the list is walked twice, once for assemblies and once for
            // per-type overlays.
            var activityTypes = WorkflowRuntime.Engine.GetServiceWithCheck<IWorkflowDefinitionService>().Factory.GetActivityTypes().ToList();

            // Distinct keeps each assembly to one pass, even when it defines many activity types.
            foreach(var assembly in activityTypes.Select((type) =>
            {
                return type.Assembly;
            }).Distinct())
            {
                var resourceNames = assembly.GetManifestResourceNames();

                foreach(var resourceName in resourceNames)
                {
                    if(resourceName.EndsWith("DiagramStyles.js", StringComparison.OrdinalIgnoreCase) == true)
                    {
                        using(var stream = assembly.GetManifestResourceStream(resourceName))
                        {
                            using(StreamReader reader = new StreamReader(stream))
                            {
                                builder.Append(reader.ReadToEnd());
                                builder.AppendLine();
                                // Stops after the first matching resource, so each assembly
                                // contributes at most one styles script.
                                break;
                            }
                        }
                    }
                }
            }

            foreach(var activityType in activityTypes)
            {
                // Any exception for one activity type is swallowed, so that type gets no overlay
                // entry and the remaining types still do.
                try
                {
                    ActivityImageAttribute attr = WfUtil.GetActivityImageAttribute(activityType);

                    if(attr != null)
                    {
                        WorkflowDiagramElementAttribute attribute = WfUtil.GetWorkflowDiagramElementAttribute(activityType);

                        if(attribute != null)
                        {
                            string overlay = attribute.OverlayName;

                            if(string.IsNullOrEmpty(overlay))
                            {
                                // Example: a type My.Tasks.SendActivity with no overlay name gets
                                // the key "My.Tasks.SendActivity_overlay".
                                overlay = activityType.FullName + "_overlay";
                            }

                            string baseUrl = PathUtil.SharedResourcesVirtualPath + "images/Diagram/";

                            // Alignments are written as lowercased enum names, width and height as
                            // quoted strings, and offsets as bare numbers.
                            builder.Append(@"
    this.overlays[""" + overlay + @"""] = {
    ""imagePath"":""" + baseUrl + attr.ImageFileName + @""",
	""align"":""" + attribute.ImageHorizontalAlignment.ToString().ToLower() + @""",
	""verticalAlign"":""" + attribute.ImageVerticalAlignment.ToString().ToLower() + @""",
	""size"":{
		""width"":""" + attribute.ImageSize.Width + @""",
		""height"":""" + attribute.ImageSize.Height + @""",
	},
	""offset"":{
		""x"":" + attribute.ImageOffset.X + @",
		""y"":" + attribute.ImageOffset.Y + @"
	}
}");
                        }
                    }
                }
                catch
                {
                }
            }

            // Closes initDecoratorResources; the final append closes the wrapper and invokes it
            // with mxGraph.
            builder.Append("}; \n");

            builder.Append(@"
");
            builder.Append(@" })(mxGraph);");

            return builder.ToString();
        }
    }
}
