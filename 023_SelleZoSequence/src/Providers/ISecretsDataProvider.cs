using SelleZo.Sequence.Data;
using SelleZo.Sequence.Security.Secrets;

namespace SelleZo.Sequence.Providers
{
    /// <summary>
    /// Secrets kept by a data provider (see the SQL one of SelleZo.Sequence.Security.Data.Sql).
    /// </summary>
    public interface ISecretsDataProvider : IDataProvider, ISecretsProvider
    {
        void AddSecret(string key, byte[] data);
    }
}
