/*
 * Supplies fixed English labels for the editor's tools. Each read-only property returns the same
 * literal on every read, and the class holds no state, so any instance gives the same labels. Most
 * labels repeat the property name with spaces between its words; a few use different wording,
 * noted where they occur.
 */
namespace SelleZo.Rad.Web.UI.Editor
{
    /// <summary>
    /// The labels of the editor's tools, one property a tool, named after the tool (the names the
    /// tools files and the tools designer use).
    /// </summary>
    public class ToolsStrings
    {
        public string Bold
        {
            get { return "Bold"; }
        }

        public string Italic
        {
            get { return "Italic"; }
        }

        public string Underline
        {
            get { return "Underline"; }
        }

        public string Cut
        {
            get { return "Cut"; }
        }

        public string Copy
        {
            get { return "Copy"; }
        }

        public string Paste
        {
            get { return "Paste"; }
        }

        public string PasteFromWord
        {
            get { return "Paste From Word"; }
        }

        public string PastePlainText
        {
            get { return "Paste Plain Text"; }
        }

        public string PasteAsHtml
        {
            get { return "Paste As Html"; }
        }

        public string PasteStrip
        {
            get { return "Paste Strip"; }
        }

        public string Undo
        {
            get { return "Undo"; }
        }

        public string Redo
        {
            get { return "Redo"; }
        }

        /// <summary>
        /// Spells the color out: ForeColor reads as Foreground Color, and BackColor below as
        /// Background Color.
        /// </summary>
        public string ForeColor
        {
            get { return "Foreground Color"; }
        }

        public string BackColor
        {
            get { return "Background Color"; }
        }

        /// <summary>
        /// Named after the list's look rather than the command: ordered is Numbered List, unordered
        /// is Bulleted List.
        /// </summary>
        public string InsertOrderedList
        {
            get { return "Numbered List"; }
        }

        public string InsertUnorderedList
        {
            get { return "Bulleted List"; }
        }

        public string JustifyLeft
        {
            get { return "Justify Left"; }
        }

        public string JustifyCenter
        {
            get { return "Justify Center"; }
        }

        public string JustifyRight
        {
            get { return "Justify Right"; }
        }

        public string LinkManager
        {
            get { return "Link Manager"; }
        }

        /// <summary>
        /// The label, Custom Links, is plural while the property name is singular.
        /// </summary>
        public string InsertCustomLink
        {
            get { return "Custom Links"; }
        }

        /// <summary>
        /// Block formatting is offered under the label Paragraph Style.
        /// </summary>
        public string FormatBlock
        {
            get { return "Paragraph Style"; }
        }

        public string FontName
        {
            get { return "Font Name"; }
        }

        public string FontSize
        {
            get { return "Font Size"; }
        }

        /// <summary>
        /// RealFontSize and FontSize are separate tools with separate labels.
        /// </summary>
        public string RealFontSize
        {
            get { return "Real Font Size"; }
        }

        /// <summary>
        /// The only label that adds a word, CSS, not found in the property name.
        /// </summary>
        public string ApplyClass
        {
            get { return "Apply CSS Class"; }
        }

        public string Zoom
        {
            get { return "Zoom"; }
        }

        public string ModuleManager
        {
            get { return "Module Manager"; }
        }

        public string InsertSnippet
        {
            get { return "Insert Snippet"; }
        }

        public string InsertSymbol
        {
            get { return "Insert Symbol"; }
        }

        public string InsertTable
        {
            get { return "Insert Table"; }
        }

        public string FormatStripper
        {
            get { return "Format Stripper"; }
        }

        public string InsertFormElement
        {
            get { return "Insert Form Element"; }
        }
    }
}
