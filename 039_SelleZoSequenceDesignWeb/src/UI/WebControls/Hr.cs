/*
 * Renders a horizontal rule as an hr element, or as a div carrying a background image once
 * BackImageUrl is set to a non-empty value. The BackImageUrl setter picks the element name, and
 * Render uses that name both for the opening tag and to decide whether to close a div. Width and
 * CssClass read and write straight through Style and Attributes.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;
using System.ComponentModel;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace SelleZo.Sequence.Design.Web.UI.WebControls
{
    [Themeable(true)]
    public sealed class Hr : HtmlControl
    {        
        /// <summary>
        /// Element name returned by TagName; starts as hr and is changed only by the BackImageUrl
        /// setter.
        /// </summary>
        private string tagName = "hr";

        public Hr() { }

        public override string TagName
        {
            get { return tagName; }
        }

        protected override ControlCollection CreateControlCollection() {
            return new EmptyControlCollection(this);
        }

        [DefaultValue(""), Category("Layout")]
        [UrlProperty()]
        public string BackImageUrl
        {
            get 
            {
                if (IsBackImageUrlSet() == true)
                {
                    return ViewState.Get<string>("BackImageUrl");
                }
                return String.Empty; 
            }

            set 
            {
                if (value == null) {
                    throw new ArgumentNullException("value");
                }

                ViewState.Set("BackImageUrl", value);

                // Example: "~/img/line.png" makes the control render as a div, and assigning an
                // empty string switches it back to hr.
                this.tagName = value.Length > 0 ? "div" : "hr";
            }
        }
        
        [DefaultValue(typeof(Unit), ""), Category("Layout")]
        public Unit Width
        {
            get 
            {
                string widthPx = Style[HtmlTextWriterStyle.Width];
                if (!string.IsNullOrEmpty(widthPx))
                {
                    try
                    {
                        // Example: a style width of "120px" parses to a 120-pixel Unit; text that
                        // Unit.Parse rejects is swallowed and reads as Unit.Empty.
                        return Unit.Parse(widthPx);
                    }
                    catch { }
                }
                return Unit.Empty;
            }
            set
            {
                this.Style.Add(HtmlTextWriterStyle.Width, value.ToString());
            }
        }
        
        [DefaultValue(""), Category("Layout")]
        public string CssClass
        {
            get
            {
                return Attributes["class"] ?? string.Empty;
            }
            set
            {
                Attributes.Add("class", value);                
            }
        }

        internal bool IsBackImageUrlSet(){
            return ViewState["BackImageUrl"] != null;
        }

        protected override void Render(HtmlTextWriter writer)
        {
            string backImageUrl = BackImageUrl;

            if (backImageUrl.Length != 0) {
                Style.Add(HtmlTextWriterStyle.BackgroundImage, ResolveClientUrl(backImageUrl));
            }

            // Keeps these property names from being written as raw HTML attributes if they were
            // placed in Attributes.
            Attributes.Remove("BackImageUrl");
            Attributes.Remove("Width");
            Attributes.Remove("CssClass");
            
            base.Render(writer);

	        // Base rendering writes only the opening tag, so the div form needs its closing tag
	        // written here; the hr form needs none.
	        if (tagName == "div") {
		        writer.Write("</div>");
	        }
        }
    }
}
