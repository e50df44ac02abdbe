/*
 * Standalone editor page that configures its CodeTextBox from the query string before rendering:
 * "langBase" and "lang" set the CodeMirror modes, and "file" names a snippet whose text is loaded
 * into the editor. Empty or missing parameters leave the control's defaults untouched.
 */
using System;
using System.IO;

namespace SelleZo.Sequence.Design.Web.UI.CodeEditor
{
    public partial class Default : SequencePage
    {
        protected override void OnPreRender(EventArgs e)
        {
            var codeTextBox = CodeTextBox1;
            string langBase = Request.QueryString["langBase"];
            if (!string.IsNullOrEmpty(langBase))
            {
                codeTextBox.LanguageBase = langBase;
            }
            string lang = Request.QueryString["lang"];
            if (!string.IsNullOrEmpty(lang))
            {
                codeTextBox.Language = lang;
            }
            string file = Request.QueryString["file"];
            if (!string.IsNullOrEmpty(file))
            {
                // The trailing separator makes the prefix test match only real children, so a
                // sibling folder such as "Snippets2" or a file value like "../Default.aspx"
                // resolves outside the prefix and nothing is read.
                string snippetsPath = Path.GetFullPath(Server.MapPath("~/Web/UI/CodeEditor/Snippets/")).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
                string filePath = Path.GetFullPath(Server.MapPath("~/Web/UI/CodeEditor/Snippets/" + file));
                if (filePath.StartsWith(snippetsPath, StringComparison.OrdinalIgnoreCase))
                {
                    codeTextBox.Text = File.ReadAllText(filePath);
                }
            }
            base.OnPreRender(e);
        }
    }
}
