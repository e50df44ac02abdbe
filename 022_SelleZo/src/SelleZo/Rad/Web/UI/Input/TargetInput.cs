namespace SelleZo.Rad.Web.UI
{
    /// <summary>A text box an input setting applies to, named by its control ID.</summary>
    public class TargetInput
    {
    }
}
