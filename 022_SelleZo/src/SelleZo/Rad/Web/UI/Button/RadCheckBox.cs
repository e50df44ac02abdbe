namespace SelleZo.Rad.Web.UI
{
    /// <summary>Check box with a label.</summary>
    [EmbeddedSkin("CheckBox")]
    public class RadCheckBox : ButtonBase.CheckableButton
    {
    }
}
