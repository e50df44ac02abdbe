namespace SelleZo.Rad.Web.UI
{
    /// <summary>Where a wizard shows its navigation buttons.</summary>
    public enum RadWizardNavigationButtonsPosition
    {
    }
}
