namespace SelleZo.Rad.Web.UI
{
    /// <summary>A text box whose text follows a mask.</summary>
    public class RadMaskedTextBox : RadInputControl
    {
    }
}
