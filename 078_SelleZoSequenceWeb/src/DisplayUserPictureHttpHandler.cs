/*
 * Writes an OBS image to the response as a downloadable attachment.
 */
using System;
using System.Web;

using SelleZo.Sequence.Data;
using SelleZo.Sequence.Obs;
using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence.Web
{
    public class DisplayUserPictureHttpHandler : BaseHttpHandler
    {
        public const string SystemIntenalNamespacePrefix = "sys.internal";

        /// <summary>
        /// Writes nothing when image is null. Otherwise it marks the response publicly cacheable
        /// for one minute, names the download after the URL-path-encoded image name, and sends the
        /// raw bytes with the image's content type.
        /// </summary>
        private void ProcessImageInfo(HttpContext context, ObsImage image)
        {
            if (image != null)
            {
                var headerString = string.Format("attachment;filename={0}", context.Server.UrlPathEncode(image.Name));

                var cache = Response.Cache;
                cache.SetCacheability(HttpCacheability.Public);
                cache.SetExpires(DateTime.Now.AddMinutes(1));
                cache.SetValidUntilExpires(true);

                Response.AddHeader("content-disposition", headerString);
                Response.ContentType = image.ContentType;
                Response.BinaryWrite(image.Content);
            }
        }
    }
}
