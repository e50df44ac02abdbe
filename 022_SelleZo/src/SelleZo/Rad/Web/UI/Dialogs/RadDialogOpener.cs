namespace SelleZo.Rad.Web.UI
{
    /// <summary>Opens the editor's dialogs (image manager, link manager, ...) on its own, outside an editor.</summary>
    public class RadDialogOpener : RadWebControl
    {
    }
}
