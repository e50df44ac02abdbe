/*
 * Data holder for one code snippet as listed and inserted by the snippet picker; Source holds the
 * physical file path used for folder filtering.
 */
namespace SelleZo.Sequence.Design.Web.UI.CodeEditor
{
    public class SnippetInfo
    {
        public string Title { get; set; }
        public string Description { get; set;}
        public string Shortcut { get; set; }
        public string Author { get; set; }
        public string Language { get; set; }
        public string Code { get; set; }

        private string id;
        public string Id
        {
            get
            {
                return id ?? Shortcut;
            }
        }
        /// <summary>
        /// An empty id is stored as null, so Id falls back to Shortcut: after SetIdInternal("")
        /// with Shortcut "fe", Id returns "fe".
        /// </summary>
        internal void SetIdInternal(string id)
        {
            if (id != null && id.Length == 0)
            {
                this.id = null;
            }
            else
            {
                this.id = id;
            }
        }

        public bool Browsable { get; set; }
        internal string Source { get; set; }
    }
}
