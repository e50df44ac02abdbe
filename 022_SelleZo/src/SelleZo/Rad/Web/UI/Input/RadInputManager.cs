namespace SelleZo.Rad.Web.UI
{
    /// <summary>Gives plain text boxes the behaviour of input controls through its input settings.</summary>
    public class RadInputManager : RadWebControl
    {
    }
}
