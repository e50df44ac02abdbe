/*
 * Serves a PNG icon for a UI generator chosen by the generatorId, type and compatibility query
 * values. ProcessRequest looks the generator up through the metadata provider for that
 * compatibility value. It loads the generator's BitmapPath image from disk when there is one.
 * Otherwise it falls back to the toolbox bitmap of the generator's control type, or of Control
 * when none is known. Toolbox bitmaps live in a static per-type cache shared by all requests and
 * filled under a lock; disk images are disposed after each request while cached ones are kept.
 */
using SelleZo.Sequence.Forms.Design.UIGeneration;
using SelleZo.Sequence.Utility;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.Design;

namespace SelleZo.Sequence.UXStudio.DataModel
{
    public class UIGeneratorImageHandler : IHttpHandler, IRequiresSessionState
    {
        #region Fields
        /// <summary>
        /// Serializes cache insertions across concurrent requests; the static constructor creates
        /// it together with the cache.
        /// </summary>
        private static object lockObject;
        /// <summary>
        /// Maps control types to toolbox bitmaps for the life of the app domain; entries are never
        /// removed and the bitmaps are shared, so they must not be disposed.
        /// </summary>
        private static Dictionary<Type, Bitmap> bitmapCache;
        #endregion

        #region Ctor
        static UIGeneratorImageHandler()
        {
            lockObject = new object();
            bitmapCache = new Dictionary<Type, Bitmap>();
        }
        #endregion

        #region IHttpHandler Members
        public bool IsReusable
        {
            get
            {
                // Returns false, so ASP.NET creates a new handler per request; the cache survives
                // because it is static.
                return false;
            }
        }

        public void ProcessRequest(HttpContext context)
        {
            Guid generatorId;

            // A missing or malformed generatorId writes nothing to the response.
            if (GuidUtil.TryParse(context.Request.QueryString["generatorId"], out generatorId))
            {
                var provider = UIGenerationMetadataProviderFactory.GetProvider(context.Request.QueryString["compatibility"]);
                IUIGeneratorInfo generator = null;
                string type = context.Request.QueryString["type"];

                // Type is compared case-insensitively; any value other than Query or Property
                // leaves generator null, which ends in the Control toolbox image.
                if ("Query".Equals(type, StringComparison.OrdinalIgnoreCase))
                {
                    generator = provider.GetQueryGenerator(generatorId);
                }
                else if ("Property".Equals(type, StringComparison.OrdinalIgnoreCase))
                {
                    generator = provider.GetPropertyGenerator(generatorId);
                }

                Bitmap bmp = null;
                bool ownsBitmap = false;
                if (generator != null)
                {
                    string bitmapPath = generator.BitmapPath;
                    if (!string.IsNullOrEmpty(bitmapPath))
                    {
                        // MapPath turns the virtual path into a server file path; this bitmap is
                        // created for this request only, so ownsBitmap marks it for disposal.
                        bmp = new Bitmap(context.Server.MapPath(bitmapPath));
                        ownsBitmap = true;
                    }
                }

                if (bmp == null)
                {
                    Type controlType = null;

                    if (generator != null)
                    {
                        controlType = generator.ControlType;
                    }

                    if (controlType == null)
                    {
                        controlType = typeof(Control);
                    }

                    // Cached bitmaps belong to the cache, so ownsBitmap stays false and they are
                    // not disposed below.
                    bmp = GetCachedBitmap(controlType);
                }

                if (bmp != null)
                {
                    // A using block on a null reference disposes nothing, so only a bitmap loaded
                    // from disk is released here.
                    using (ownsBitmap ? bmp : null)
                    using (var ms = new MemoryStream())
                    {
                        // The image is encoded into a memory buffer as PNG, whatever its source
                        // format, before being copied to the response.
                        bmp.Save(ms, ImageFormat.Png);
                        ms.Flush();

                        var imageData = ms.ToArray();

                        context.Response.ContentType = "image/png";
                        context.Response.OutputStream.Write(imageData, 0, imageData.Length);
                    }
                }
            }
        }

        /// <summary>
        /// Double-checked lookup: the first TryGetValue runs without the lock. The second, under
        /// the lock, stops two requests from adding the same type, which Dictionary.Add would
        /// reject with an exception.
        /// </summary>
        private Bitmap GetCachedBitmap(Type controlType)
        {
            Bitmap bmp;
            if (!bitmapCache.TryGetValue(controlType, out bmp))
            {
                lock (lockObject)
                {
                    if (!bitmapCache.TryGetValue(controlType, out bmp))
                    {
                        // WebControlToolboxItem supplies the designer toolbox icon for the given
                        // control type.
                        WebControlToolboxItem toolItem = new WebControlToolboxItem(controlType);

                        bitmapCache.Add(controlType, toolItem.Bitmap);
                        // Reads back the entry just added so bmp holds the stored bitmap.
                        bitmapCache.TryGetValue(controlType, out bmp);
                    }
                }
            }

            return bmp;
        }
        #endregion
    }
}
