/*
 * Writes its base content inside a script tag whose id is the control's ClientID and whose type
 * defaults to text/x-flowtime-template. Browsers do not run a script block with such a type, so
 * client code can read the template text by id.
 */
using System;
using System.Web.UI;

namespace SelleZo.Sequence.Flowtime.Controls
{
    public sealed class ScriptTemplateControl : FileContentTemplateControl
    {
        public string Type
        {
            get { return this.ViewState.Get("Type","text/x-flowtime-template"); }
            set { this.ViewState.Set("Type", value); }
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            writer.WriteBeginTag("script");
            writer.WriteAttribute("id", this.ClientID);
            writer.WriteAttribute("type", this.Type);
            writer.Write(">");            
            base.RenderContents(writer);
            writer.WriteEndTag("script");                    
        }
    }   
}
