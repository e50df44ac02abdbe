namespace SelleZo.Rad.Web.UI
{
    /// <summary>One setting of an input manager: the input behaviour given to its target inputs.</summary>
    public class InputSetting
    {
    }
}
