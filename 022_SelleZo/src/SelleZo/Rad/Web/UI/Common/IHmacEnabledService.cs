using System;

namespace SelleZo.Rad.Web.UI.Common
{
    /// <summary>
    /// Contract for a service that encrypts and decrypts text and checks integrity with a keyed
    /// hash.
    /// </summary>
    internal interface IHmacEnabledService
    {
		/// <summary>
		/// Encrypts the given input.
		/// </summary>
		/// <param name="input">The input to be encrypted.</param>
		String Encrypt(String input);

		/// <summary>
		/// Decrypts the given input.
		/// </summary>
		/// <param name="input">The input to decrypt.</param>
		String Decrypt(String input);
	}
}
