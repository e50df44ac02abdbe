namespace SelleZo.Sequence.Security.Crypto
{
    /// <summary>
    /// Computes a one-way hash of a text value.
    /// </summary>
    public interface IHashProvider
    {
        string ComputeHash(string text);
    }
}
