namespace SelleZo.Rad.Web.UI
{
    /// <summary>Where a wizard shows its progress bar.</summary>
    public enum RadWizardProgressBarPosition
    {
    }
}
