namespace SelleZo.Sequence.Security.Secrets
{
    /// <summary>
    /// Hands out named secrets (salts, keys) as bytes.
    /// </summary>
    public interface ISecretsProvider
    {
        byte[] GetSecret(string key);
    }
}
