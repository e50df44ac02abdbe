/*
 * Encrypts strings to bytes and back with TripleDES, using a key and IV fixed at construction. The
 * constructor trims the key to 16 or 24 bytes and the IV to the algorithm's IV length, and rejects
 * keys TripleDES reports as weak. Protect and Unprotect then pass the UTF-8 text through
 * CryptoStream encryptor and decryptor transforms.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace SelleZo.Sequence.IdentityModel.OpenIdConnect.Infrastructure
{
	public class TripleDESSymmetricDataProtector : IDataProtector
	{
		private byte[] tdesKey;
		private byte[] tdesIV;
		/// <summary>
		/// The IV length is read once from a freshly generated IV and shared, so TruncateIV follows
		/// the provider's block size rather than a fixed number.
		/// </summary>
		private static int lengthOfIV;

		static TripleDESSymmetricDataProtector()
		{
			var tdesTemp = new TripleDESCryptoServiceProvider();
			tdesTemp.GenerateIV();

			lengthOfIV = tdesTemp.IV.Length;
		}

		public TripleDESSymmetricDataProtector( byte[] tdesKey, byte[] tdesIV )
		{
			this.tdesKey = this.TruncateKey( tdesKey ) ?? throw new System.ArgumentNullException( "tdesKey" );

			// The weak-key test runs on the trimmed key, since that is the key the transforms will
			// use.
			if( TripleDES.IsWeakKey( this.tdesKey ) )
			{
				throw new Exception( "The key (after truncating to 16 or 24 bytes) is deemed weak" );
			}

			this.tdesIV = this.TruncateIV( tdesIV ) ?? throw new System.ArgumentNullException( "tdesIV" );
		}

		public byte[] Protect( string unprotectedData )
		{
			return EncryptData( unprotectedData, this.tdesKey, this.tdesIV );
		}

		public string Unprotect( byte[] protectedData )
		{
			return DecryptData( protectedData, this.tdesKey, this.tdesIV );
		}

		private byte[] EncryptData( string inputString, byte[] tdesKey, byte[] tdesIV )
		{
			//first convert string to byte[]
			var inputBytes = Encoding.UTF8.GetBytes( inputString );

			//next prepare the transformer
			byte[] outputBytes = null;

			using( MemoryStream memStream = new MemoryStream() )
			{
				TripleDESCryptoServiceProvider transformer = new TripleDESCryptoServiceProvider();
				// Provider defaults apply here, CBC mode with PKCS7 padding, so 10 input bytes
				// produce 16 output bytes.
				CryptoStream cryptStream = new CryptoStream( memStream, transformer.CreateEncryptor( tdesKey, tdesIV ), CryptoStreamMode.Write );

				//add some additional code in case anything goes awry
				try
				{
					cryptStream.Write( inputBytes, 0, inputBytes.Length );

					//make sure that the FlushFinalBlock was called (per documenation)
					if( !cryptStream.HasFlushedFinalBlock ) { cryptStream.FlushFinalBlock(); }

					// ToArray must come after FlushFinalBlock; read any earlier, the padded last
					// block would be missing from the result.
					outputBytes = memStream.ToArray();
				}
				finally
				{
					try
					{
						//the close calls underneath will call FinalFlushBlock as well. Not sure if this is required, but it makesense to call it anyway
						cryptStream.Close();
						cryptStream.Dispose();
						memStream.Close();
					}
					catch { }
				}

				return outputBytes;
			}
		}

		private string DecryptData( byte[] encryptedBytes, byte[] tdesKey, byte[] tdesIV )
		{
			// Plaintext is never longer than its ciphertext once padding is removed, so a buffer
			// of the ciphertext's length always suffices.
			byte[] decryptedBytes = new byte[encryptedBytes.Length];
			int totalRead = 0;

			using( MemoryStream memStream = new MemoryStream( encryptedBytes ) )
			{
				TripleDESCryptoServiceProvider transformer = new TripleDESCryptoServiceProvider();
				CryptoStream cryptStream = new CryptoStream( memStream, transformer.CreateDecryptor( tdesKey, tdesIV ), CryptoStreamMode.Read );

				try
				{
					int read;
					// Read may return fewer bytes than asked for, so the loop keeps going until
					// the buffer is full or the stream returns 0; a wrong key or damaged data
					// throws from Read.
					while( totalRead < decryptedBytes.Length && ( read = cryptStream.Read( decryptedBytes, totalRead, decryptedBytes.Length - totalRead ) ) > 0 ) { totalRead += read; }
				}
				finally
				{
					try
					{
						//the close calls underneath will call FinalFlushBlock as well. Not sure if this is required, but it makesense to call it anyway
						cryptStream.Close();
						cryptStream.Dispose();
						memStream.Close();
					}
					catch { }
				}

				// Only totalRead bytes are decoded, so a 16-byte ciphertext of a 10-byte string
				// yields those 10 bytes and not the zero fill.
				return Encoding.UTF8.GetString( decryptedBytes, 0, totalRead );
			}
		}

		private byte[] TruncateKey( byte[] bytes )
		{
			if( bytes == null ) { throw new ArgumentNullException( "bytes" ); }

			// Example: 20 bytes are cut to 16, 32 bytes are cut to 24, and anything under 16
			// throws.
			if( bytes.Length < 24 )
			{
				if( bytes.Length < 16 ) { throw new ArgumentOutOfRangeException( "bytes is too short. it must be at least 16 bytes" ); }
				return bytes.Take( 16 ).ToArray(); //could also return the original byte[] itself, but making a copy here
			}
			else
			{
				return bytes.Take( 24 ).ToArray(); //could also return the original byte[] itself, but making a copy here
			}
		}

		private byte[] TruncateIV( byte[] bytes )
		{
			if( bytes == null ) { throw new ArgumentNullException( "bytes" ); }

			if( bytes.Length < lengthOfIV )
			{
				throw new ArgumentOutOfRangeException( "bytes is too short. it must be at least 16 bytes" );
			}
			else
			{
				// Extra IV bytes are dropped, and only the first lengthOfIV are kept.
				return bytes.Take( lengthOfIV ).ToArray(); //could also return the original byte[] itself, but making a copy here
			}
		}

	}
}
