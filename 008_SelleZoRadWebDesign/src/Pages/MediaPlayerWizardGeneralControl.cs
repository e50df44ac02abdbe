namespace SelleZo.Rad.Web.Design
{
    /// <summary>Wizard page that edits the media player.</summary>
    public class MediaPlayerWizardGeneralControl : ComponentPropertyPage
    {
    }
}
