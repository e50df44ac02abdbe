/*
 * Tests encryption of connection strings and signed URIs. SignedUriBuilder adds a signature and an
 * expiry to a URI using a key and an algorithm. SignedUri checks the result back as Valid, as
 * Invalid after any change, or as Expired once its expiry time has passed.
 */
using System;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Security.Signing;
using Xunit;

namespace SelleZo.Tests
{
	public class CoreSecurityTests
	{
		/// <summary>
		/// The XML-DSig identifier for HMAC-SHA256, given to both the builder and the checker so
		/// they compute the signature the same way.
		/// </summary>
		const string HmacSha256 = "http://www.w3.org/2001/04/xmldsig-more#hmac-sha256";

		[Fact]
		public void EncryptedConnectionStringDecryptsBack()
		{
			const string text = "Server=db;User Id=sequence;Password=s3cr3t;";

			string encrypted = Cryptography.Encrypt(text);

			// The encrypted text must differ from the input, and decrypting it must give the input
			// back exactly.
			Assert.NotEqual(text, encrypted);
			Assert.Equal(text, Cryptography.Decrypt(encrypted));
		}

		[Fact]
		public void SignedUriIsValidUntilTampered()
		{
			// As the job management client and service do: a relative "?userId=" URI, query signed.
			var key = SignedUriKey.Create(new byte[] { 7, 1, 9, 4 });
			var builder = new SignedUriBuilder(new Uri("?userId=42", UriKind.Relative), key, HmacSha256)
			{
				ExpiryTime = DateTime.UtcNow.AddMinutes(15),
				SigningComponents = SignedUriComponents.Query
			};
			string signed = builder.Uri.ToString();

			var valid = new SignedUri(new Uri(signed, UriKind.Relative), key, HmacSha256);
			Assert.Equal(SignedUriStatus.Valid, valid.Status);
			// UnsignedUri removes the parameters that signing added and leaves the original query.
			Assert.Equal("?userId=42", valid.UnsignedUri.ToString());

			// Changing the signed query value breaks the signature, so the status is Invalid.
			var tampered = new SignedUri(new Uri(signed.Replace("userId=42", "userId=1"), UriKind.Relative), key, HmacSha256);
			Assert.Equal(SignedUriStatus.Invalid, tampered.Status);
		}

		[Fact]
		public void SignedUriPastItsExpiryTimeIsExpired()
		{
			// Create without arguments and no algorithm argument below, so builder and checker
			// both use their defaults.
			var key = SignedUriKey.Create();
			var builder = new SignedUriBuilder(new Uri("http://host/_layouts/ViewFile.aspx?activityInstanceId=5&fileid=9"), key)
			{
				ExpiryTime = DateTime.UtcNow.AddMinutes(-1),
				SigningComponents = SignedUriComponents.Component
			};

			// The signature matches, yet an expiry one minute in the past makes the status Expired
			// rather than Valid.
			Assert.Equal(SignedUriStatus.Expired, new SignedUri(builder.Uri, key).Status);
		}
	}
}
