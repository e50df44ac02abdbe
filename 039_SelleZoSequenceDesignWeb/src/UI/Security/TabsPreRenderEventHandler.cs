/*
 * Handler for the pre-render event of a tab set.
 */
namespace SelleZo.Sequence.Design.Web.UI.Security
{
    public delegate void TabsPreRenderEventHandler(object sender, TabsPreRenderEventArgs e);
}
