/*
 * Adds frame-busting markup to ASP.NET pages at PreRender unless the page matches an exemption
 * list read from an XML file. The constructor hooks the page's Init, PreRender and Unload events,
 * and Unload detaches them again. On the first read of SequenceProtectedFrames the XML is parsed
 * into a dictionary that tags each key as a path fragment or a query-string fragment. OnPreRender
 * compares the lowercased virtual path and query string against those fragments. If nothing
 * matches, RegisterClickjackHtml puts a hiding style and a script into the page head.
 */
using SelleZo.Sequence.Diagnostics;
using SelleZo.Sequence.Utility;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Xml;

namespace SelleZo.Sequence.Web.UI.Security
{
    /// <summary>
    /// Class responsible for adding Clickjack protection to un-protected sensitive sequence pages or forms.
    /// </summary>
    internal class ClickjackProtectionPageAdapter : SequencePageAdapter
    {
        /// <summary>
        /// String holding the path of clickjack configuration file.
        /// </summary>
        private string clickJackProtectionConfigration = "Configuration/ClickjackProtectionPageAdapter.config";

        /// <summary>
        /// Dictionary holding the path and indicator type of sequence pages with no clickjack protection.
        /// </summary>
        private IDictionary<string, FrameIndicatorType> sequenceProtectedFrames;

        /// <summary>
        /// Gets the name.
        /// </summary>
        /// <value>The name.</value>
        protected internal override string Name
        {
            get { return "ClickjackProtectionPageAdapter"; }
        }

        /// <summary>
        /// Gets the sequence protected frames holding the pages and paths along with there frame indicator type.
        /// </summary>
        /// <value>The sequence protected frames.</value>
        protected internal IDictionary<string, FrameIndicatorType> SequenceProtectedFrames
        {
            get
            {
                // Loads once per adapter instance. After a failed load the dictionary is empty but
                // not null, so loading is not tried again.
                if (this.sequenceProtectedFrames == null)
                {
                    SetClickjackProtectionConfig();
                }

                return this.sequenceProtectedFrames;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ClickjackProtectionPageAdapter"/> class.
        /// </summary>
        /// <param name="page">The page.</param>
        public ClickjackProtectionPageAdapter(SequencePageBase page) : base(page)
        {
            // OnInit is empty, so only PreRender and Unload do work for this adapter.
            Page.Init += OnInit;
            Page.PreRender += OnPreRender;
            Page.Unload += OnUnload;
        }

        /// <summary>
        /// Handles the Init event of the Page control.
        /// </summary>
        /// <remarks>Not used since clickjack protection is applied onPageRender.</remarks>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        protected internal override void OnInit(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Handles the PreRender event of the Page control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        protected internal override void OnPreRender(object sender, EventArgs e)
        {
            // A page matching any configured entry is left unprotected. Every other page with a
            // server-side head gets the markup.
            if (!IsSequenceFramePage(Page))
            {
                RegisterClickjackHtml();
            }
        }

        /// <summary>
        /// Handles the Unload event of the Page control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        protected internal override void OnUnload(object sender, EventArgs e)
        {
            Page.Init -= OnInit;
            Page.PreLoad -= OnPreLoad;
            Page.PreRender -= OnPreRender;
            Page.Unload -= OnUnload;
        }

        /// <summary>
        /// Registers the clickjack HTML.
        /// </summary>
        protected internal void RegisterClickjackHtml()
        {
            // A page whose head is not a server control gets no protection.
            if (Page.Header == null)
            {
                return;
            }

            // The style's id "cjp" must equal the id looked up by the script. The style hides the
            // body until the script removes it. When framed, the page therefore stays hidden while
            // the top window is sent to it, and it also stays hidden if scripts don't run.
            var cssClickJack = new HtmlGenericControl("style");
            var jsClickJack = new HtmlGenericControl("script");
            cssClickJack.Attributes["id"] = "cjp";
            cssClickJack.InnerHtml = "body{display:none !important;}";
            jsClickJack.Attributes["type"] = "text/javascript";
            jsClickJack.InnerHtml = "if (self == top) {";
            jsClickJack.InnerHtml += "var cjp = document.getElementById(\"cjp\");";
            jsClickJack.InnerHtml += "cjp.parentNode.removeChild(cjp);";
            jsClickJack.InnerHtml += "} else {";
            jsClickJack.InnerHtml += "top.location = self.location;";
            jsClickJack.InnerHtml += "}";

            // The style is added before the script so the inline script, running as the head is
            // parsed, finds the element by id.
            Page.Header.Controls.Add(cssClickJack);
            Page.Header.Controls.Add(jsClickJack);
        }

        /// <summary>
        /// Determines whether a page is a sequence page with un-protected clickjack against protected page relative-path or query-string-parameter URLs.
        /// </summary>
        /// <param name="page">The page.</param>
        /// <returns>true if the current request is a un-protected sequence frame page; otherwise, false.</returns>
        private bool IsSequenceFramePage(SequencePageBase page)
        {
            // Both values are lowercased so the matching below ignores case. Config keys are
            // lowercased at comparison time.
            string pageUrl = page.AppRelativeVirtualPath.ToLowerInvariant();
            string queryString = page.ClientQueryString.ToLowerInvariant();
            return IsRelativePathMatched(pageUrl) || IsQueryStringParameterMatched(queryString);
        }

        /// <summary>
        /// Determines whether current relative path is a match to the protected page relative paths.
        /// </summary>
        /// <param name="urlMatcher">The URL matcher.</param>
        /// <returns>
        ///   <c>true</c> if the current relative path is a match to the protected page; otherwise, <c>false</c>.
        /// </returns>
        private bool IsRelativePathMatched(string urlMatcher)
        {
            // Plain substring test, not an exact match. For example, key "Frames/Edit.aspx"
            // becomes "frames/edit.aspx", which matches "~/admin/frames/edit.aspx" and also any
            // longer path containing it.
            return
                SequenceProtectedFrames.Where(m => m.Value == FrameIndicatorType.PageUrl)
                    .Select(m => m.Key)
                    .Any(m => urlMatcher.Contains(m.ToLower()));
        }

        /// <summary>
        /// Determines whether current query string is match to the protected query strings.
        /// </summary>
        /// <param name="queryStringMatcher">The query string matcher.</param>
        /// <returns>
        ///   <c>true</c> if the current query string is a match to the protected strings; otherwise, <c>false</c>.
        /// </returns>
        private bool IsQueryStringParameterMatched(string queryStringMatcher)
        {
            // Also a substring test against the whole query string. A key "popup=1" matches
            // "popup=1&x=2" and also "popup=10".
            return
                SequenceProtectedFrames.Where(m => m.Value == FrameIndicatorType.QueryStringParameter)
                    .Select(m => m.Key)
                    .Any(m => queryStringMatcher.Contains(m.ToLower()));
        }

        /// <summary>
        /// Gets the and sets clickjack protection configuration.
        /// </summary>
        private void SetClickjackProtectionConfig()
        {
            // Created before the try so that a failure still leaves a non-null dictionary, holding
            // whatever entries were added before the error.
            this.sequenceProtectedFrames = new Dictionary<string, FrameIndicatorType>();

            try
            {
                var config = new XmlDocument();
                config.Load(Page.Request.MapPath("~/" + clickJackProtectionConfigration));

                var sequenceFrames = config.SelectSingleNode("/clickjackProtectionPageAdapter");
                // If the root element is missing, SelectSingleNode returns null and the resulting
                // exception is caught below. Each child may carry a path, a queryStringParameter,
                // or both.
                foreach (XmlNode frame in sequenceFrames.ChildNodes)
                {
                    if (frame.Attributes["path"] != null)
                    {
                        // Dictionary.Add throws on a duplicate key, for example two children with
                        // the same path. That stops the loop, while the entries already added are
                        // kept.
                        this.sequenceProtectedFrames.Add(frame.Attributes["path"].Value, FrameIndicatorType.PageUrl);
                    }

                    if (frame.Attributes["queryStringParameter"] != null)
                    {
                        this.sequenceProtectedFrames.Add(frame.Attributes["queryStringParameter"].Value,
                            FrameIndicatorType.QueryStringParameter);
                    }
                }
            }
            catch (Exception ex)
            {
                // The error is logged, not rethrown. With an empty dictionary no page matches, so
                // every page with a server head gets protection.
                DiagnosticUtility.EventLog.LogError("ClickjackProtectionPageAdapter", ex);
            }
        }

        /// <summary>
        /// Enum holding the ways of identifying a sequence page frame.
        /// </summary>
        protected internal enum FrameIndicatorType
        {
            /// <summary>
            /// Entry keys are compared against AppRelativeVirtualPath.
            /// </summary>
            PageUrl,
            /// <summary>
            /// Entry keys are compared against ClientQueryString.
            /// </summary>
            QueryStringParameter
        }
    }
}
