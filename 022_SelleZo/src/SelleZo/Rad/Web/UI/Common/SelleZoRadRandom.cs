using System;
using System.Security.Cryptography;

namespace SelleZo.Rad.Web.UI.Common
{
    /// <summary>
    /// Random byte source for generated keys (XorCrypter); fills buffers from the system's
    /// cryptographic generator.
    /// </summary>
    internal class SelleZoRadRandom
    {
        private readonly RandomNumberGenerator generator = RandomNumberGenerator.Create();

        public void GetBytes(byte[] data)
        {
            generator.GetBytes(data);
        }
    }
}
