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

        /// <summary>A number from minValue up to, not including, maxValue (the chart wizard's sample values).</summary>
        public int GetInt(int minValue, int maxValue)
        {
            if (maxValue <= minValue)
                return minValue;
            byte[] data = new byte[4];
            generator.GetBytes(data);
            uint range = (uint)(maxValue - minValue);
            return minValue + (int)(BitConverter.ToUInt32(data, 0) % range);
        }
    }
}
