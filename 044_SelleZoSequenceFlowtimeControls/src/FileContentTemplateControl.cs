/*
 * Writes the raw contents of a file into the page in place of the control. The path comes from
 * Src, which falls back to the app variable named by TemplateKey and then to DefaultSrc. The file
 * is read through a cachable resource object that works against the ASP.NET cache of the current
 * request.
 */
using System;
using System.Web;
using System.Web.Caching;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Web.Utility;

namespace SelleZo.Sequence.Flowtime.Controls
{
	[NonVisualControl]
	public class FileContentTemplateControl : WebControl
	{
	    /// <summary>
	    /// Returns a new Lazy on every access, so each render creates its own resource object;
	    /// reuse between requests comes only from the HttpContext cache handed to AddOrGet.
	    /// </summary>
	    private static Lazy<ICachable> tileTemplateResource
	    {
	        get { return new Lazy<ICachable>(InitCachableResource); }
	    }

        public override bool Enabled
        {
            get { return base.Enabled; }
            // Disabling the control also hides it.
            set
            {
                base.Enabled = value;
                this.Visible = value;
            }
        }

        /// <summary>
        /// App Variable key for the file
        /// </summary>
        public string TemplateKey
        {
            get { return ViewState.Get<string>("TemplateKey"); }
            set { ViewState.Set("TemplateKey", value); }
        }


        public string Src
        {
            get { return ViewState.Get<string>("Src", () =>
            {
                var templateKey = TemplateKey;
                if (string.IsNullOrEmpty(templateKey))
                {
                    return DefaultSrc;
                }

               return Utility.ConfigUtil.GetAppVariablesValue(templateKey, DefaultSrc);
            }); }
            set { ViewState.Set("Src", value); }
        }

        public string DefaultSrc
        {
            get { return ViewState.Get<string>("DefaultSrc"); }
            set { ViewState.Set("DefaultSrc", value); }
        }

        /// <summary>
        /// Skips the outer tag and writes only the file contents, and only while Enabled.
        /// </summary>
        protected override void Render(HtmlTextWriter writer)
        {
            if (Enabled)
            {
                RenderContents(writer);
            }
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            // Src is mapped to a physical path and the text is written as is, without HTML
            // encoding.
            var file = tileTemplateResource.Value.AddOrGet(HttpContext.Current.Cache, HttpContext.Current.Server.MapPath(Src));

            writer.Write(file);
            
            base.RenderContents(writer);
        }

	    /// <summary>
	    /// The type is resolved by name at runtime; an instance that does not implement ICachable
	    /// yields null.
	    /// </summary>
	    private static ICachable InitCachableResource()
	    {
	        return Activator.CreateInstance(Type.GetType(CachableResourceTypes.FileResource)) as ICachable;
	    }
    }
}
