namespace SelleZo.Rad.Web.Design
{
    /// <summary>Wizard page that edits the scheduler's skin and context menus.</summary>
    public class skin : ComponentPropertyPage
    {
    }
}
