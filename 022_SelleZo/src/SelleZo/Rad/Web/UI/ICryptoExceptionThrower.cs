/*
 * Contract for turning any failure into one generic cryptographic exception.
 */
using System;
using System.Security.Cryptography;

namespace SelleZo.Rad.Web.UI
{
	internal interface ICryptoExceptionThrower
	{
		T ThrowGenericCryptoException<T>();
		T ThrowIfFails<T>(Func<T> function);
	}
}
