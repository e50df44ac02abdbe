/*
 * Renders link and script tags for the .css and .js files under the configured assets folder in
 * shared resources. Render asks GetExternalAssetsList for each type, writing stylesheets before
 * scripts. That method maps the virtual folder to disk and lists the matching files sorted by
 * name. It caches the list in the application cache with a dependency on the folder, so later
 * requests reuse it until the folder changes.
 */
using SelleZo.Sequence.Flowtime.Services.Utility;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Caching;
using System.Web.Hosting;
using System.Web.UI;

namespace SelleZo.Sequence.Runtime.Web.UI.Controls
{
    public class ExternalAsset : Control
    {
        private const string assetsKey = "sqExternalAssets";

        /// <summary>
        /// Stored raw in view state. The getter prefixes the shared resources path and resolves it,
        /// and returns empty when the value is unset or whitespace.
        /// </summary>
        public string AssetsPath
        {
            get
            {
                var assetsPath = (string)ViewState["AssetsPath"];
                if (!string.IsNullOrWhiteSpace(assetsPath))
                {
                    return ResolveUrl(PathUtil.SharedResourcesVirtualPath + assetsPath);
                }
                return string.Empty;
            }
            set
            {
                ViewState["AssetsPath"] = value;
            }
        }

        protected override void Render(HtmlTextWriter writer)
        {
            var cssAssets = GetExternalAssetsList(AssetType.Css);
            foreach (var asset in cssAssets)
            {
                // Each href is AssetsPath/Css/file; for example, AssetsPath "/res/a" and file
                // site.css give "/res/a/Css/site.css". The folder segment is the enum name.
                writer.Write(@"<link type=""text/css"" rel=""stylesheet"" href=""" + string.Format("{0}/{1}/{2}", AssetsPath, AssetType.Css.ToString(), asset) + @"""></link>");
            }

            var jsAssets = GetExternalAssetsList(AssetType.Js);
            foreach (var asset in jsAssets)
            {
                writer.Write(@"<script type=""text/javascript"" src=""" + string.Format("{0}/{1}/{2}", AssetsPath, AssetType.Js.ToString(), asset) + @"""></script>");
            }
        }

        private enum AssetType
        {
            Js,
            Css
        }

        private string[] GetExternalAssetsList(AssetType assetType)
        {
            // Without a path nothing is rendered and nothing is cached.
            if (string.IsNullOrWhiteSpace(AssetsPath))
            {
                return new string[] { };
            }

            string assetsVirtualPath = string.Format("{0}/{1}", AssetsPath, assetType);
            // Keyed by the resolved folder, so controls pointing at the same folder share one
            // cached list per asset type.
            string cacheKey = string.Format("{0}_{1}", assetsKey, assetsVirtualPath);

            var cache = HttpRuntime.Cache;
            var assetsList = new string[] { };
            if (cache[cacheKey] != null)
            {
                assetsList = (string[])cache[cacheKey];
            }
            else
            {
                // When the folder is missing, the empty list is returned and nothing is cached, so
                // the disk is checked again on every call.
                var physicalPath = HostingEnvironment.MapPath(assetsVirtualPath);

                if (Directory.Exists(physicalPath))
                {
                    // The enum name, Js or Css, serves as the extension filter; names are sorted
                    // so the output order is stable.
                    assetsList = Directory.GetFiles(physicalPath, "*." + assetType)
                                    .Select(p => Path.GetFileName(p))
                                    .OrderBy(s => s).ToArray();

                    // The dependency evicts the entry when the folder changes, and NotRemovable
                    // keeps the cache from dropping it under memory pressure.
                    var cd = new CacheDependency(physicalPath);
                    HttpRuntime.Cache.Insert(cacheKey, assetsList, cd, Cache.NoAbsoluteExpiration, Cache.NoSlidingExpiration, CacheItemPriority.NotRemovable, null);
                }
            }

            return assetsList;
        }
    }
}
