/*
 * Base for the controls the parser filter inserts in place of inline code. Code and Line are
 * filled from the filter's attributes, and Line is reported in parse errors.
 */
using System;
using System.Web;
using System.Web.UI;
using System.ComponentModel;

namespace SelleZo.Sequence.Forms.Web.UI.Parsing
{
    [ToolboxItem(false)]
    public abstract class CodeControl : Control
    {
        private string code;
        private int line;

        public CodeControl()
        {
        }

        /// <summary>
        /// FindControl searches this control's naming container; when nothing is found, a parse
        /// error is thrown at the markup line.
        /// </summary>
        internal Control FindControlInternal(string id)
        {
            Control c = FindControl(id);
            if (c == null)
            {
                throw new HttpParseException("Can't find control '" + id + "'", null, TemplateControl.AppRelativeVirtualPath, null, Line);
            }

            return c;
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            // Called only for its check, which throws when the control isn't hosted by a form
            // template control.
            FormTemplateControl.GetFormTemplateControl(this);
        }

        public string Code
        {
            get { return code; }
            set { code = value; }
        }

        public int Line
        {
            get { return line; }
            set { line = value; }
        }
    }
}
