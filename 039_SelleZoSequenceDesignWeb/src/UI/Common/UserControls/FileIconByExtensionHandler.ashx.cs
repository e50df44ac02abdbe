/*
 * Serves a small PNG icon for the extension given in the "extension" request value. When that
 * value equals OpenFile.FolderExtension, it serves a folder icon instead. Icons are fetched
 * through IconReader once and kept in a static dictionary shared by all requests, and every read
 * and write of it happens under one lock. A lookup that yields no icon is not cached, so it is
 * retried on the next request, and the response then has no body.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Web;
using SelleZo.Sequence.Design.Utils;

namespace SelleZo.Sequence.Design.Web.UI.Common.UserControls
{
    public class FileIconByExtensionHandler : IHttpHandler
    {
        /// <summary>
        /// Lives as long as the application and gains one entry for each distinct extension that
        /// produced an icon.
        /// </summary>
        static Dictionary<string, Icon> iconsInfo;
        static object lockObject;

        static FileIconByExtensionHandler()
        {
            iconsInfo = new Dictionary<string, Icon>();
            lockObject = new object();
        }

        public void ProcessRequest(HttpContext context)
        {
            // The request must carry an extension value. A missing one gives a null key, which
            // Dictionary lookups reject with ArgumentNullException.
            string extension = context.Request["extension"];

            Icon icon = null;

            bool missing;
            lock (lockObject)
            {
                missing = iconsInfo.ContainsKey(extension) == false;
            }
            if (missing)
            {
                lock (lockObject)
                {
                    // The test is repeated inside the second lock because another request may have
                    // added the entry between the two locks.
                    if (iconsInfo.ContainsKey(extension) == false)
                    {
                        if (extension == OpenFile.FolderExtension)
                        {
                            icon = IconReader.GetFolderIcon(IconReader.IconSize.Small, IconReader.FolderType.Open);
                        }
                        else
                        {
                            // The extension is appended to a fixed prefix to form the file name
                            // that is passed to IconReader.
                            icon = IconReader.GetFileIcon("aaa" + extension, IconReader.IconSize.Small, false);
                        }

                        if (icon != null)
                        {
                            iconsInfo[extension] = icon;
                        }
                    }
                }
            }

            lock (lockObject)
            {
                // Reads the icon back under the lock. The result is null when nothing was cached
                // for this extension.
                iconsInfo.TryGetValue(extension, out icon);
            }
            if (icon != null)
            {
                using (var memoryStream = new MemoryStream())
                {
                    // The icon is converted through a bitmap to PNG bytes and buffered, so the
                    // full length is known before writing the response.
                    icon.ToBitmap().Save(memoryStream, ImageFormat.Png);
                    memoryStream.Flush();
                    var buffer = memoryStream.ToArray();

                    context.Response.ContentType = "image/png";
                    context.Response.OutputStream.Write(buffer, 0, buffer.Length);
                }
            }
        }

        public bool IsReusable
        {
            get
            {
                // Returning false makes ASP.NET create a new handler for each request. The icon
                // cache is static, so it is still shared.
                return false;
            }
        }
    }
}
