/*
 * HtmlTextWriter that writes a form element's start tag from its tag name and attributes, leaving
 * out design-time marker attributes and id.
 */
using System;
using System.IO;
using System.Web.UI;

namespace SelleZo.Sequence.Forms.Design.Html
{

  

    internal sealed class HtmlElementHtmlTextWriter : HtmlTextWriter
    {
        internal HtmlElementHtmlTextWriter(TextWriter writer) : base(writer)
        {
        }

        internal void RenderBeginTag(IFormElement formElement)
        {
            this.RenderBeginTag(formElement.TagName);
        }

        internal void AddAttributes(IFormElement formElement)
        {
            foreach (string attributeKey in formElement.GetAttributeNames())
            {
                // False turns off HTML encoding of the value; attributes must be added before
                // RenderBeginTag so they land on that tag.
                this.AddAttribute(attributeKey,
                                  formElement.GetAttribute(attributeKey), false);
            }
        }

        protected override bool OnAttributeRender(string name, string value, HtmlTextWriterAttribute key)
        {
            // Returning false drops the attribute, names compared without case.
            return !name.StartsWith("__ds__", StringComparison.OrdinalIgnoreCase) && !name.Equals("id", StringComparison.OrdinalIgnoreCase);
        }
    }
}
