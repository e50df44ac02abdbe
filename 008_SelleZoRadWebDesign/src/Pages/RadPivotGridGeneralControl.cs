namespace SelleZo.Rad.Web.Design
{
    /// <summary>Wizard page that edits the pivot grid.</summary>
    public class RadPivotGridGeneralControl : ComponentPropertyPage
    {
    }
}
