using System;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.ComponentModel;
using System.Drawing.Design;

using SelleZo.Sequence.Web;
using SelleZo.Sequence.Web.Security;

namespace SelleZo.Sequence.Design.Web.UI.WebControls
{
    /// <summary>
    /// WizardItemStyle, a mixed version of a MultiViewItemStyle and a TableItemStyle
    /// </summary>
    public class WizardItemStyle : TableItemStyle
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the WizardItemStyle class
        /// </summary>
        public WizardItemStyle() : base() {}

        /// <summary>
        /// Initializes a new instance of a TableItemStyle class with the specified StateBag.
        /// </summary>
        /// <param name="bag">The StateBag to fill.</param>
        public WizardItemStyle(StateBag bag) : base(bag) {}

        #endregion
        #region Properties

        /// <summary>
        /// Gets and sets the BackImageUrl of this style.
        /// </summary>
        [NotifyParentProperty(true),
        Category("Appearance"),
        DefaultValue(""),
        UrlProperty]
        public virtual string BackImageUrl
        {
            // Unset reads as an empty string rather than null, so callers can test Length without
            // a null check.
            get
            {
                string result;
                if (IsBackImageUrlSet())
                    result = (string) ViewState["BackImageUrl"];
                else
                    result = String.Empty;
                return result;
            }
            set
            {
                // Set and unset are told apart by a null ViewState entry, so null is refused here;
                // clear the value through Reset instead.
                if (value == null)
                    throw new System.ArgumentNullException("value");
                ViewState["BackImageUrl"] = value;
            }
        }

        #endregion
        #region Methods

	    /// <summary>
        /// Examines the associated Style and adds the CssStyles of the associated Style
        /// to the specified CssStyleCollection.
        /// </summary>
        /// <param name="attributes">The CssStyleCollection that the CssStyles in the associated 
        /// Style will be added to.</param>
        /// <param name="urlResolver">An IUrlResolutionService to resolve the rendered URLs.</param>
        protected override void FillStyleAttributes(CssStyleCollection attributes, IUrlResolutionService urlResolver)
        {
            base.FillStyleAttributes(attributes, urlResolver);
            string resolvedUrl = this.BackImageUrl;
            // An empty URL writes no background-image entry at all.
            if (resolvedUrl.Length != 0)
            {
                // Without a resolver the stored URL is written unchanged, so an app-relative "~/"
                // path stays unresolved.
                if (urlResolver != null)
                {
	                resolvedUrl = urlResolver.ResolveClientUrl(resolvedUrl);
                }
                attributes.Add(HtmlTextWriterStyle.BackgroundImage, resolvedUrl);
            }
        }

        /// <summary>
        /// Copies the properties of the specified Style to this style, overwriting any existing
        /// properties in this style.
        /// </summary>
        /// <param name="s">The System.Web.UI.WebControls.Style whose non-empty elements will copied to this style.</param>
        public override void CopyFrom(Style s)
        {
            WizardItemStyle wis;
            // A null or empty source leaves this style untouched. The URL is copied only from
            // another WizardItemStyle that has it set, so copying from a plain Style keeps this
            // style's URL.
            if (s != null && !(s.IsEmpty))
            {
                base.CopyFrom(s);
                wis = s as WizardItemStyle;
                if (wis != null && wis.IsBackImageUrlSet())
                    this.BackImageUrl = wis.BackImageUrl;
            }
        }

        /// <summary>
        /// Combines this style with a specified style, where the specified style ultimately takes precendence.
        /// </summary>
        /// <param name="s">The System.Web.UI.WebControls.Style to merge with this style.</param>
        public override void MergeWith(Style s)
        {
            WizardItemStyle wis;
            if (s != null && !(s.IsEmpty))
            {
                // Merging into an empty style is the same as copying.
                if (this.IsEmpty)
                    this.CopyFrom(s);
                else
                {
                    base.MergeWith(s);
                    wis = s as WizardItemStyle;
                    // The source URL only fills a gap: a URL already set on this style is kept.
                    if (wis != null && wis.IsBackImageUrlSet() && !(this.IsBackImageUrlSet()))
                        this.BackImageUrl = wis.BackImageUrl;
                }
            }
        }

        /// <summary>
        /// Clears all style elements from this style.
        /// </summary>
        public override void Reset()
        {
            // base.Reset clears only the base style's entries, so BackImageUrl is removed here.
            if (IsBackImageUrlSet())
                this.ViewState.Remove("BackImageUrl");
            base.Reset();
        }

        /// <summary>
        /// Returns a value indicating whether the BackImageUrl property has been set.
        /// </summary>
        /// <returns>True if the BackImageUrl property has been set; otherwise, false.</returns>
        internal bool IsBackImageUrlSet()
        {
            // Only null counts as unset; a stored empty string counts as set.
            return ViewState["BackImageUrl"] != null;
        }

        #endregion
    }
}
