// Client script of the forms rich text editor (SelleZo.Sequence.Forms.Web.UI.Controls.Editor).
// The editor names OnEditorPreLoad as its pre-load handler. It is written as a plain text area
// holding the HTML of the content, so there is nothing to set up before it loads.
function OnEditorPreLoad(editor, args) {
}

if (typeof (Sys) !== "undefined" && Sys.Application && Sys.Application.notifyScriptLoaded) {
    Sys.Application.notifyScriptLoaded();
}
