/*
 * Writes a stylesheet link for every .css file and a script tag for every .js file found under a
 * configured shared-resources folder, stylesheets first. Render asks GetExternalAssetsList for
 * each asset type; that method maps the folder to disk, lists and sorts file names, and caches the
 * list in HttpRuntime.Cache. A cache dependency on the folder evicts the list when the folder
 * changes.
 */
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Web.Utility;
using System.IO;
using System.Web.Caching;
using System.Web.Hosting;

namespace SelleZo.Sequence.Studio.Controls
{
    public class ExternalAsset : Control
    {
        /// <summary>
        /// Prefix for the cache keys, which also carry the folder's virtual path, so each folder
        /// and asset type gets its own entry.
        /// </summary>
        private const string assetsKey = "sqExternalAssets";

        /// <summary>
        /// Each member name is used both as the subfolder name and as the file extension filter,
        /// for example Css gives folder "Css" and pattern "*.Css".
        /// </summary>
        private enum AssetType
        {
            Js,
            Css
        }

        public string AssetsPath
        {
            get
            {
                string assetsPath = (string)this.ViewState["AssetsPath"];
                if (!string.IsNullOrWhiteSpace(assetsPath))
                {
                    // Relative to the shared-resources virtual path; an empty or whitespace value
                    // yields an empty string, which turns off all rendering.
                    return ResolveUrl(PathUtil.SharedResourcesVirtualPath + assetsPath);
                }
                else
                {
                    return string.Empty;
                }
            }
            set
            {
                this.ViewState["AssetsPath"] = value;
            }
        }

        protected override void Render(HtmlTextWriter writer)
        {
            string[] cssListFiles = this.GetExternalAssetsList(AssetType.Css);

            foreach (string cssFile in cssListFiles)
            {
                // Each href is AssetsPath, the type folder and the file name, for example
                // "{AssetsPath}/Css/site.css".
                writer.Write(@"<link type=""text/css"" rel=""stylesheet"" href=""" + 
                    string.Format("{0}/{1}/{2}", this.AssetsPath, AssetType.Css.ToString(), cssFile) + @"""></link>");
            }

            string[] jsListFiles = this.GetExternalAssetsList(AssetType.Js);

            foreach (string jsFile in jsListFiles)
            {
                writer.Write(@"<script type=""text/javascript"" src=""" + 
                    string.Format("{0}/{1}/{2}", this.AssetsPath, AssetType.Js.ToString(), jsFile) + @"""></script>");
            }
        }

        private string[] GetExternalAssetsList(AssetType assetType)
        {
            if (string.IsNullOrWhiteSpace(this.AssetsPath))
            {
                // No path configured means no assets are listed and nothing is cached.
                return new string[] { };
            }

            string assetsVirtualPath = string.Format("{0}/{1}", this.AssetsPath, assetType.ToString());
            string cacheKey = string.Format("{0}_{1}", assetsKey, assetsVirtualPath);
            Cache webcache = HttpRuntime.Cache;

            string[] files = new string[] { };
            
            if (webcache[cacheKey] != null)
            {
                files = (string[])webcache[cacheKey];
            }
            else
            {
                string assetsFullPath = HostingEnvironment.MapPath(assetsVirtualPath);

                // A missing folder returns an empty list without caching it, so the disk is
                // checked again on the next render.
                if (Directory.Exists(assetsFullPath))
                {
                    // Only file names are kept, sorted so assets render in a predictable
                    // alphabetical order.
                    files = Directory.GetFiles(assetsFullPath, "*." + assetType)
                        .Select(p => Path.GetFileName(p)).OrderBy(s => s).ToArray();
                    CacheDependency dpcy = new CacheDependency(assetsFullPath);
                    // The entry never expires by time and is marked not removable; it is dropped
                    // only when the folder dependency fires.
                    HttpRuntime.Cache.Insert(cacheKey, files, dpcy, Cache.NoAbsoluteExpiration, Cache.NoSlidingExpiration, CacheItemPriority.NotRemovable, null);
                }
            }

            return files;
        }
    }
}
