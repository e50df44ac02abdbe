/*
 * Wraps a function call so that any exception it throws is replaced by a CryptographicException
 * carrying one fixed message.
 */
using System;
using System.Security.Cryptography;

namespace SelleZo.Rad.Web.UI
{
	internal class CryptoExceptionThrower : ICryptoExceptionThrower
	{
		#region Constants
		
		private const String GENERIC_CRYPTO_ERROR = "The cryptographic operation has failed!";

		#endregion

		#region Methods

		public T ThrowGenericCryptoException<T>()
		{
			throw new CryptographicException(GENERIC_CRYPTO_ERROR);
		}

		public T ThrowIfFails<T>(Func<T> function)
		{
			try
			{
				return function.Invoke();
			}
			catch(Exception)
			{
				// This never returns; the T return type only lets the throw stand in a return
				// statement.
				return ThrowGenericCryptoException<T>();
			}
		}

		#endregion
	}
}
