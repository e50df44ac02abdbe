namespace SelleZo.Sequence.Security.Crypto
{
    /// <summary>
    /// Encrypts and decrypts stored text such as connection strings and credentials.
    /// </summary>
    public interface ICryptoProvider
    {
        string Encrypt(string text);

        string Decrypt(string text);
    }
}
