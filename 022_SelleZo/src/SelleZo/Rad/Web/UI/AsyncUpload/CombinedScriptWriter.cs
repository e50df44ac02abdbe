/*
 * Serves a requested set of script resources as one JavaScript response. The "s" query value is
 * split into entries, and each entry's assembly is loaded by name. Its resource is written only if
 * that assembly's WebResource attributes list the name with a JavaScript content type; any entry
 * that fails these checks ends the request with a 404.
 */
using System;
using System.IO;
using System.Reflection;
using System.Web;
using System.Web.UI;

namespace SelleZo.Rad.Web.UI
{
    /// <summary>
    /// Writes several script resources as one response. The query value "s" lists them as
    /// "assembly name:resource name" pairs separated by ';'; each must be a script its assembly
    /// declares as a web resource.
    /// </summary>
    public static class CombinedScriptWriter
    {
        public static void WriteCombinedScriptFile(IHttpHandler handler, HttpContext context)
        {
            string list = context.Request.QueryString["s"];
            if (string.IsNullOrEmpty(list))
            {
                throw new HttpException(404, "No scripts were requested.");
            }
            context.Response.ContentType = "application/x-javascript";
            // Empty entries, such as those from a doubled or trailing ';', are skipped.
            foreach (string entry in list.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int colon = entry.IndexOf(':');
                // A colon at index 0 means no assembly name and -1 means no colon, so both are
                // rejected. The split is at the first colon, so "A:x:y" names resource "x:y" in
                // assembly "A".
                if (colon <= 0)
                {
                    throw new HttpException(404, "Unknown script '" + entry + "'.");
                }
                Assembly assembly = Assembly.Load(entry.Substring(0, colon));
                string resourceName = entry.Substring(colon + 1);
                if (!IsWebResource(assembly, resourceName))
                {
                    throw new HttpException(404, "Unknown script '" + entry + "'.");
                }
                using (Stream stream = assembly.GetManifestResourceStream(resourceName))
                using (StreamReader reader = new StreamReader(stream))
                {
                    context.Response.Write(reader.ReadToEnd());
                    // Each script is closed with ';' and a line break, so a script without a final
                    // semicolon is not joined to the next one.
                    context.Response.Write(";\r\n");
                }
            }
        }

        private static bool IsWebResource(Assembly assembly, string resourceName)
        {
            // The resource name must match exactly. The content type is matched by a
            // case-insensitive "javascript" substring, so both "text/javascript" and
            // "application/x-javascript" pass.
            foreach (WebResourceAttribute attribute in assembly.GetCustomAttributes(typeof(WebResourceAttribute), false))
            {
                if (attribute.WebResource == resourceName && attribute.ContentType.IndexOf("javascript", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
