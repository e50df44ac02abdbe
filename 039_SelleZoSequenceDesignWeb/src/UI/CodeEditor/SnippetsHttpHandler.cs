/*
 * Serves a registered snippet service's snippets as a JavaScript response that registers them with
 * CodeMirror, one registerHelper call per requested language. The query parameter "n" picks the
 * service through SnippetListService.GetSnippetListService, and "l" names one language or a
 * comma-separated list. GetSnippetListHttpHandlerUrl builds request URLs whose "d" parameter
 * carries the service Timestamp ticks. That value varies the public response cache, and it is part
 * of the static JSON cache key, so a newer timestamp gives fresh URLs and keys.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Web;
using System.Web.Script.Serialization;

namespace SelleZo.Sequence.Design.Web.UI.CodeEditor
{
    public class SnippetsHttpHandler : IHttpHandler
    {
        /// <summary>
        /// JSON text per service, language and timestamp, shared by all requests and guarded by
        /// lockObject.
        /// </summary>
        private static Dictionary<String, String> cache = new Dictionary<String, String>(StringComparer.OrdinalIgnoreCase);
        private static Object lockObject = new Object();

        #region IHttpHandler

        public Boolean IsReusable
        {
            get { return true; }
        }

        public void ProcessRequest(HttpContext context)
        {
            context.Response.Clear();
            String serviceName = context.Request.QueryString["n"];
            String language = context.Request.QueryString["l"];
            ISnippetListService service = SnippetListService.GetSnippetListService(serviceName);

            var cachePolicy = context.Response.Cache;
            cachePolicy.SetCacheability(HttpCacheability.Public);
            // Varying on "d" as well as "n" and "l" lets a changed timestamp yield a new cached
            // response despite the one-year expiry.
            cachePolicy.VaryByParams["d"] = true;
            cachePolicy.VaryByParams["n"] = true;
            cachePolicy.VaryByParams["l"] = true;
            cachePolicy.SetOmitVaryStar(true);
            cachePolicy.SetExpires(DateTime.Now + TimeSpan.FromDays(365));
            cachePolicy.SetValidUntilExpires(true);
            cachePolicy.SetLastModified(service.Timestamp);

            context.Response.ContentType = "text/javascript";

            context.Response.Write("(function() {\n");

            // "html,javascript" yields two registerHelper calls, each using the CodeEditorMode
            // from that language's info.
            if (language.IndexOf(",") != -1)
            {
                var languages = language.Split(',');

                foreach (var lang in languages)
                {
                    var info = service.GetLanguageInfo(lang);
                    var codeEditorMode = info.CodeEditorMode;

                    context.Response.Write("\nCodeMirror.registerHelper(\"snippets\", \"" + codeEditorMode + "\", ");
                    context.Response.Write(GetSnippetsJsonString(service, serviceName, lang));
                    context.Response.Write(");");
                }
            }
            else
            {
                var info = service.GetLanguageInfo(language);
                var codeEditorMode = info.CodeEditorMode;

                context.Response.Write("\nCodeMirror.registerHelper(\"snippets\", \"" + codeEditorMode + "\", ");
                context.Response.Write(GetSnippetsJsonString(service, serviceName, language));
                context.Response.Write(");"); 
            }
            
            context.Response.Write("})();");
        }

        #endregion

        internal static String GetSnippetListHttpHandlerUrl(String name, String language)
        {
            ISnippetListService service = SnippetListService.GetSnippetListService(name);
            if (service == null)
            {
                return null;
            }
            // Ticks are written with the invariant culture so the same timestamp always produces
            // the same URL and cache key.
            return VirtualPathUtility.ToAbsolute("~/Web/UI/CodeEditor/SnippetsHttpHandler.ashx") + "?d="
                + service.Timestamp.Ticks.ToString(CultureInfo.InvariantCulture) + "&n=" + name + "&l=" + language;
        }

        static string GetSnippetsJsonString(ISnippetListService service, String serviceName, String language)
        {
            String cacheKey = serviceName + "\n" + language + "\n" + service.Timestamp.Ticks.ToString(CultureInfo.InvariantCulture);
            String jsonString;
            // The first lookup also runs under the lock; the second check stops two threads
            // building the same entry.
            Boolean found;
            lock (lockObject)
            {
                found = cache.TryGetValue(cacheKey, out jsonString);
            }
            if (!found)
            {
                lock (lockObject)
                {
                    if (!cache.TryGetValue(cacheKey, out jsonString))
                    {
                        var dictionary = new Dictionary<String, SnippetInfo>(StringComparer.OrdinalIgnoreCase);
                        // Snippets are re-keyed by Shortcut, and those without one are left out.
                        // When two share a Shortcut, the one enumerated later wins.
                        foreach (var snippet in service.GetSnippetList(language).Values)
                        {
                            if (!String.IsNullOrEmpty(snippet.Shortcut))
                            {
                                dictionary[snippet.Shortcut] = snippet;
                            }
                        }
                        var serializer = new JavaScriptSerializer();
                        jsonString = serializer.Serialize(dictionary);
                        // Empty results are serialized but not cached, so they are rebuilt on
                        // every request.
                        if (dictionary.Count > 0)
                        {
                            cache.Add(cacheKey, jsonString);
                        }
                    }
                }
            }
            return jsonString;
        }
    }
}
