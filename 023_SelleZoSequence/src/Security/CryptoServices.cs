/*
 * Chooses the engine's hash and crypto providers when the service starts, and registers them with
 * Cryptography. Both start as built-in defaults and are replaced when configuration names a type
 * that can be loaded. The hash provider is given a salt read from the secrets provider, and a
 * configured crypto provider is given the secrets provider itself.
 */
using System;

using SelleZo.Sequence.Configuration;
using SelleZo.Sequence.Providers;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Security.Crypto;
using SelleZo.Sequence.Security.Secrets;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Security
{
    public class CryptoServices : WorkflowEngineService
    {
        public ICryptoProvider CryptoProvider { get; private set; }

        public IHashProvider HashProvider { get; private set; }

        protected internal override void OnStarted()
        {
            base.OnStarted();

            ISecretsProvider secretProvider = WorkflowEngineExtensions.GetDataProvider<SelleZo.Sequence.Providers.ISecretsDataProvider>(this.Engine);
            // Falls back to LegacySecretsProvider when the engine has no secrets data provider.
            if (secretProvider == null)
                secretProvider = new LegacySecretsProvider();

            var hashSalt = secretProvider.GetSecret("Mibezo.CoraSeQuence.SHA256.Salt");

            HashProvider = new SHA256HashProvider(hashSalt);

            var hashConfiguration = SelleZo.Sequence.Utility.ConfigUtil.GetHashProvider();
            if (hashConfiguration != null)
            {
                var hashType = Type.GetType(hashConfiguration.Type);
                // If the configured type name does not resolve, the SHA256 default stays. A
                // resolved type must have a constructor that takes the salt.
                if (hashType != null)
                    HashProvider = (IHashProvider)Activator.CreateInstance(hashType, new object[] { hashSalt });
            }

            CryptoProvider = new LegacyCryptoProvider();

            var cryptoConfiguration = SelleZo.Sequence.Utility.ConfigUtil.GetCryptoProvider();
            if (cryptoConfiguration != null)
            {
                var type = Type.GetType(cryptoConfiguration.Type);
                if (type != null)
                    CryptoProvider = (ICryptoProvider)Activator.CreateInstance(type, secretProvider);
            }

            // Runs last, so the registered pair includes any overrides from configuration.
            Cryptography.RegisterProviders(HashProvider, CryptoProvider);
        }
    }
}
