namespace SelleZo.Rad.Web.UI
{
    using System.Web.UI;

    /// <summary>
    /// Holds markup with code blocks (&lt;%= %&gt;) so that the page's control tree can still be changed
    /// around it; it renders its contents as they are.
    /// </summary>
    [ParseChildren(false)]
    [PersistChildren(true)]
    public class RadCodeBlock : Control
    {
    }
}
