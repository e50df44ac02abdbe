namespace SelleZo.Sequence.Flowtime.Services.Commands.Expressions
{
    using System.Web;
    using SelleZo.Sequence.Expressions;
    using SelleZo.Sequence.Expressions.Compilation;
    using System.Linq.Expressions;
    using System.Resources;

    /// <summary>
    /// Represent a context view.
    /// </summary>
    public class ContextView
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ContextView"/> class.
        /// </summary>
        public ContextView()
        {
        }

        /// <summary>
        /// Gets the site url.
        /// </summary>
        /// <returns>The site url</returns>
        public string SiteUrl
        {
            // Each value is read from a request header of the current HTTP request, so these
            // properties need a request context; a missing header gives null.
            get { return HttpContext.Current.Request.Headers["siteUrl"]; }
        }

        /// <summary>
        /// Gets the server relative url.
        /// </summary>
        /// <returns>The server relative url</returns>
        public string ServerRelativeUrl
        {
            get { return HttpContext.Current.Request.Headers["ServerRelativeUrl"]; }
        }

        /// <summary>
        /// Gets the user culture.
        /// </summary>
        /// <returns>The user culture</returns>
        public string Culture
        {
            get { return HttpContext.Current.Request.Headers["culture"]; }
        }

        /// <summary>
        /// Gets theUi culture.
        /// </summary>
        /// <returns>The Ui culture</returns>
        public string UiCulture
        {
            get { return HttpContext.Current.Request.Headers["uiculture"]; }
        }

        /// <summary>
        /// Gets the theme.
        /// </summary>
        /// <returns>The theme.</returns>
        public string Theme
        {
            get { return HttpContext.Current.Request.Headers["theme"]; }
        }
    }
}
