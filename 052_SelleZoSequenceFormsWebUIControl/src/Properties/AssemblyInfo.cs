using System.Web.UI;

// The editor's client script, which Editor.GetScriptReferences names.
[assembly: WebResource("SelleZo.Sequence.Forms.Web.UI.Controls.Editor.RichTextEditor.js", "application/x-javascript")]
