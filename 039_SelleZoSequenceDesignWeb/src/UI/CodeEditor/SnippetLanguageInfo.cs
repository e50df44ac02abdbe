/*
 * Holds a snippet language's fixed name plus an optional display name and code editor mode, each
 * falling back to the name when unset or set to an empty string.
 */
namespace SelleZo.Sequence.Design.Web.UI.CodeEditor
{
    public class SnippetLanguageInfo
    {
        readonly string name;

        string displayName;
        string codeEditorMode;

        /// <summary>
        /// Creation and both setters are internal, so only this assembly can build or change
        /// instances.
        /// </summary>
        internal SnippetLanguageInfo(string name)
            : base()
        {
            this.name = name;
        }

        public string Name
        {
            get { return name; }
        }

        public string DisplayName
        {
            get { return displayName ?? name; }
            internal set
            {
                // An empty string is stored as null, so with name "csharp", DisplayName = "" reads
                // back as "csharp".
                if (value != null && value.Length == 0)
                {
                    displayName = null;
                }
                else
                {
                    displayName = value;
                }
            }
        }

        public string CodeEditorMode
        {
            get { return codeEditorMode ?? name; }
            internal set
            {
                // Same empty-to-null rule as DisplayName, so the editor mode defaults to the name.
                if (value != null && value.Length == 0)
                {
                    codeEditorMode = null;
                }
                else
                {
                    codeEditorMode = value;
                }
            }
        }
    }
}
