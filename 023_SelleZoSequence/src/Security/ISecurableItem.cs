namespace SelleZo.Sequence.Security
{
    /// <summary>
    /// Marks a step whose access is checked per user.
    /// </summary>
    public interface ISecurableItem
    {
    }
}
