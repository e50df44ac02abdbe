/*
 * Exposes a dialog window's title, header text, header image and HeaderRtlImage.
 */
namespace SelleZo.Sequence.Client.Web.UI
{
    public interface IWebDialogWindow
    {
        string Title { get; }

        string HeaderText { get; }

        string HeaderImage { get; }

        string HeaderRtlImage { get; }
    }
}
