namespace SelleZo.Rad.Web.UI
{
    /// <summary>Where a wizard shows its step navigation bar.</summary>
    public enum RadWizardNavigationBarPosition
    {
    }
}
