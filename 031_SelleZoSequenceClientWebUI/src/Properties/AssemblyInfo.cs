using System.Web.UI;

// The scripts and styles this assembly serves through WebResource.axd / ScriptResource.axd.
[assembly: WebResource("SelleZo.Sequence.Client.Web.UI.Script.ModalWindow.js", "text/javascript")]
[assembly: WebResource("SelleZo.Sequence.Client.Web.UI.Script.RecipientsTreeView.js", "text/javascript")]
[assembly: WebResource("SelleZo.Sequence.Client.Web.UI.Script.RecipientPickerTextBox.js", "text/javascript")]
[assembly: WebResource("SelleZo.Sequence.Client.Web.UI.Script.HtmlEditor.js", "text/javascript")]
[assembly: WebResource("SelleZo.Sequence.Client.Web.UI.Skins.EditorContentArea.css", "text/css")]
