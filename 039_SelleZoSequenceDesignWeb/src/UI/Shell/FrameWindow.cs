/*
 * Defines a window that contains other windows, together with an HTTP handler for toolbox images.
 * FrameWindow keeps its child windows in a WindowCollection and in a WindowControlCollection, and
 * forwards application and render-mode changes to every child. It renders as a frameset sized from
 * its children's heights or widths, as a docked frame through the base window, or in content mode
 * as a tab strip when it has more than one child. ToolboxImageHandler answers conditional requests
 * with 304, or sends a PNG taken from a registered toolbox item's bitmap, falling back to a
 * category image file under the shared resources folder.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Extensions;

namespace SelleZo.Sequence.Design.Web.UI.Shell
{
    [ParseChildren(true)]
    public sealed class FrameWindow : Window
    {
        private WindowCollection windows;

        public FrameWindow()
        {
        }

        [PersistenceMode(PersistenceMode.InnerProperty), Browsable(false)]
        public WindowCollection Windows
        {
            get
            {
                if (windows == null)
                {
                    windows = new WindowCollection(this);
                }
                return windows;
            }
        }

        public FrameWindowType FrameType
        {
            get
            {
                var value = ViewState["FrameType"];
                // When nothing has been stored, the frame type is Vertical.
                return value == null ? FrameWindowType.Vertical : (FrameWindowType)value;
            }
            set { ViewState["FrameType"] = value; }
        }

        public override string Name
        {
            get
            {
                var name = base.Name;
                // Without an explicit name, the children's names are joined; for example, children
                // "Toolbox" and "Properties" give "ToolboxProperties".
                if (String.IsNullOrEmpty(name))
                {
                    foreach (Window window in Windows)
                    {
                        name += window.Name;
                    }
                }
                return name;
            }
            set
            {
                base.Name = value;
            }
        }

        private int ActiveWindowIndex
        {
            // Always 0, so the first child is the tab marked selected and the window made visible
            // when the page loads.
            get { return 0; }
        }

        internal WindowControlCollection WindowControls
        {
            // The cast holds because CreateControlCollection below always supplies a
            // WindowControlCollection.
            get { return (WindowControlCollection)Controls; }
        }

        internal override void SetApplication(ApplicationWindow app)
        {
            base.SetApplication(app);

            // Nested FrameWindows override this as well, so the call reaches every window in the
            // tree.
            foreach (Window window in Windows)
            {
                window.SetApplication(app);
            }
        }

        internal override void SetRenderMode(WindowRenderMode renderMode)
        {
            base.SetRenderMode(renderMode);

            foreach (Window window in Windows)
            {
                window.SetRenderMode(renderMode);
            }
        }

        protected override ControlCollection CreateControlCollection()
        {
            return new WindowControlCollection(this);
        }

        protected override void AddParsedSubObject(object obj)
        {
            var window = obj as Window;
            if (window != null)
            {
                Controls.Add(window);
            }
            else
            {
                // Any parsed child that is not a Window stops page parsing with this exception.
                throw new HttpException(String.Format("WindowFrame cannot have children of type '{0}'.  It can only have children of type Window.", obj.GetType().Name));
            }
        }

        protected override void RenderFrame(HtmlTextWriter writer)
        {
            // Only Docked uses the base window rendering; Horizontal and Vertical both produce a
            // frameset.
            if (FrameType == FrameWindowType.Docked)
            {
                base.RenderFrame(writer);
            }
            else
            {
                RenderFrameSet(writer);
            }
        }

        protected override void RenderContent(HtmlTextWriter writer)
        {
            // With zero or one child there are no tabs, only the base content.
            if (Windows.Count <= 1)
            {
                base.RenderContent(writer);
                return;
            }

            var activeIndex = ActiveWindowIndex;

            // The style hides every .dteToolWindow and shows the active one through an id selector
            // equal to its Name.
            writer.Write("\r\n<style type=\"text/css\">\r\n.dteToolWindow { visibility: hidden; }\r\n#" + Windows[activeIndex].Name + " { visibility: visible; }\r\n</style>");
            writer.Write("<div class=\"dteTabbedFrameWindow\">");
            writer.Write("<div class=\"dteFrameWindowTabsRow\">");

            for (var index = 0; index < Windows.Count; index++)
            {
                var window = Windows[index];
                var tabCssClass = index == activeIndex
                    ? "dteFrameWindowTab dteFrameWindowTabSelected"
                    : "dteFrameWindowTab";

                writer.Write("<a");
                writer.Write(" href=\"javascript://" + HttpUtility.HtmlAttributeEncode(window.Title) + "\"");
                writer.Write(" class=\"" + tabCssClass + "\"");
                // The tab index is passed to ActivateToolboxWindow, which relies on the tabs and
                // the .dteToolWindow elements appearing in the same order as Windows; returning
                // false stops the href from being followed.
                writer.Write(" onclick=\"ActivateToolboxWindow(" + index.ToString(CultureInfo.InvariantCulture) + ");return false;\"");
                writer.Write(" title=\"" + window.Tooltip + "\"");
                writer.Write(">");
                writer.Write(window.Title);
                writer.Write("</a>");
            }

            writer.Write("</div>");
            writer.Write("<div class=\"dteFrameWindow\">");

            base.RenderContent(writer);

            writer.Write("</div>");
            writer.Write("</div>");
            // The emitted script uses $, so jQuery must be present on the client page.
            writer.Write("\r\n<script type=\"text/javascript\">\r\n    function ActivateToolboxWindow(index)\r\n    {\r\n        var windows = $(\".dteToolWindow\");\r\n        windows.css(\"visibility\", \"hidden\");\r\n//debugger;\r\n        $(windows[index]).css(\"visibility\", \"visible\");\r\n        $(\".dteFrameWindowTabSelected\").removeClass(\"dteFrameWindowTabSelected\");\r\n        $($(\".dteFrameWindowTab\")[index]).addClass(\"dteFrameWindowTabSelected\");\r\n    }\r\n</script>\r\n");
        }

        private void RenderFrameSet(HtmlTextWriter writer)
        {
            var rows = String.Empty;
            var cols = String.Empty;

            // Example: Horizontal with child heights 100px and unset gives ",100px,*", and the
            // leading comma is then removed to leave rows="100px,*"; Vertical does the same with
            // widths into cols.
            if (FrameType == FrameWindowType.Horizontal)
            {
                foreach (Window window in Windows)
                {
                    var height = window.Height;
                    rows += "," + (height == Unit.Empty ? "*" : height.ToString());
                }

                if (rows.Length > 0)
                    rows = rows.Substring(1);
            }
            else if (FrameType == FrameWindowType.Vertical)
            {
                foreach (Window window in Windows)
                {
                    var width = window.Width;
                    cols += "," + (width == Unit.Empty ? "*" : width.ToString());
                }

                if (cols.Length > 0)
                    cols = cols.Substring(1);
            }

            writer.WriteBeginTag("frameset");

            if (!String.IsNullOrEmpty(rows))
                writer.WriteAttribute("rows", rows);

            if (!String.IsNullOrEmpty(cols))
                writer.WriteAttribute("cols", cols);

            writer.WriteAttribute("bordercolor", "#293955");
            writer.WriteAttribute("framespacing", "0");
            writer.Write('>');

            // Each child renders itself inside the frameset element.
            foreach (Window window in Windows)
            {
                window.RenderControl(writer);
            }

            writer.WriteEndTag("frameset");
        }
    }

    public class ToolboxImageHandler : IHttpHandler
    {
        public ToolboxImageHandler()
        {

        }

        public bool IsReusable
        {
            // Reusable because the handler keeps no per-request state in fields.
            get { return true; }
        }

        public void ProcessRequest(HttpContext context)
        {
            context.Response.Clear();

            DateTime lastModified, expires;
            var isExpired = IsExpired(context, out lastModified, out expires);

            var cache = context.Response.Cache;
            cache.SetCacheability(HttpCacheability.Public);
            // The output cache varies by each of these parameters, so every tool or category image
            // is cached separately.
            cache.VaryByParams["toolboxId"] = true;
            cache.VaryByParams["toolId"] = true;
            cache.VaryByParams["categoryName"] = true;
            cache.SetOmitVaryStar(true);
            cache.SetExpires(expires);
            cache.SetValidUntilExpires(true);
            cache.SetLastModified(lastModified);

            if (isExpired)
            {
                var toolboxId = HttpUtility.UrlDecode(context.Request.QueryString["toolboxId"]);
                var toolId = HttpUtility.UrlDecode(context.Request.QueryString["toolId"]);
                var categoryName = HttpUtility.HtmlDecode(context.Request.QueryString["categoryName"]);

                // The first source is the bitmap of a registered toolbox item; a missing service,
                // item or bitmap falls through to the file-based image below.
                if (!String.IsNullOrEmpty(toolboxId) && !String.IsNullOrEmpty(toolId))
                {
                    var service = ToolboxService.GetRegisteredToolboxService(toolboxId);
                    var item = service?.GetToolboxItem(toolId);
                    var itemBitmap = item?.Bitmap;
                    if (itemBitmap != null)
                    {
                        // The bitmap object is shared across requests, and GDI+ images do not
                        // support concurrent use, so saving it is serialized.
                        lock (itemBitmap)
                        {
                            using (var stream = new System.IO.MemoryStream())
                            {
                                itemBitmap.Save(stream, System.Drawing.Imaging.ImageFormat.Png);

                                WriteResponseStream(context, stream);
                                // Returning here skips the file fallback once the item image has
                                // been written.
                                return;
                            }
                        }
                    }
                }

                // Fallback: the file "<category>.png" in the toolbox's shared resource folder, or
                // "default.png" when that file is absent. If neither branch writes anything, the
                // response is empty but still carries the cache headers.
                if (!String.IsNullOrEmpty(toolboxId) && IsValidaCategoryName(categoryName))
                {
                    string extension = ".png";

                    var defaultImagePath = SelleZo.Sequence.Client.Web.Utils.PathUtil.SharedResourcesPhysicalPath + @"Components\Toolbox\" + toolboxId;

                    var fileName = categoryName + extension;
                    fileName = System.IO.File.Exists(System.IO.Path.Combine(defaultImagePath, fileName)) ? fileName : "default" + extension;

                    using (var image = System.Drawing.Image.FromFile(defaultImagePath + @"\" + fileName))
                    if (image != null)
                    {
                        lock (image)
                        {
                            using (var stream = new System.IO.MemoryStream())
                            {
                                image.Save(stream, System.Drawing.Imaging.ImageFormat.Png);

                                WriteResponseStream(context, stream);
                            }
                        }
                    }
                }
            }
            else
            {
                // The client's cached copy is still valid, so only a 304 with zero length is sent.
                context.Response.StatusCode = 304;
                context.Response.StatusDescription = "Not Modified";
                context.Response.AddHeader("Content-Length", "0");
            }
        }

        private bool IsValidaCategoryName(string categoryName)
        {
            // The name must be non-blank, at most 199 characters and free of invalid file-name
            // characters, so it stays a single file name inside the folder.
            if (!String.IsNullOrWhiteSpace(categoryName) && categoryName.Length < 200 &&
                categoryName.IndexOfAny(System.IO.Path.GetInvalidFileNameChars()) == -1)
            {
                return true;
            }

            return false;
        }
        
        private void WriteResponseStream(HttpContext context, System.IO.MemoryStream stream)
        {
            stream.Flush();
            // ToArray copies the whole buffer whatever the stream position, so no rewind is needed
            // after Save.
            var bytes = stream.ToArray();

            context.Response.ContentType = "image/png";
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
        }

        private bool IsExpired(HttpContext context, out DateTime lastModified, out DateTime expires)
        {
            var ifModifiedSince = context.Request.Headers["If-Modified-Since"];
            // A missing or unparsable header counts as expired, with Last-Modified set to one
            // minute ago and expiry one day after that.
            if (String.IsNullOrEmpty(ifModifiedSince) || !DateTime.TryParse(ifModifiedSince, out lastModified))
            {
                lastModified = DateTime.Now.AddMinutes(-1);
                expires = lastModified.AddDays(1);
                return true;
            }

            expires = lastModified.AddDays(1);
            // Example: a header from one hour ago expires in about 23 hours, so the answer is 304;
            // a header from two days ago has expired, so the image is sent again.
            return expires <= DateTime.Now;
        }
    }
}
