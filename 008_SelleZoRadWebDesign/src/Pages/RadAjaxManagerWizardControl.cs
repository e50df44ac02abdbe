namespace SelleZo.Rad.Web.Design
{
    /// <summary>Base of the ajax manager wizard's pages.</summary>
    public class RadAjaxManagerWizardControl : ControlWizardPage
    {
    }
}
