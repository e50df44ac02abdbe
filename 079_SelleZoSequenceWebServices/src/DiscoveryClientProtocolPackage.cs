/*
 * Turns a DiscoveryClientProtocol into one byte array and back by way of a new temporary
 * directory. Pack has the protocol write its documents and map file there, then stores each file
 * as a text/xml package part. Unpack writes the parts back out and has a new protocol read the
 * map. ComputeHash builds a byte stream from every part except the map. Each method makes its own
 * directory and deletes it in a finally block, so calls share no state.
 */
using System;
using System.IO;
using System.IO.Packaging;
using System.Security.Cryptography;
using System.Web.Services.Discovery;
using System.Xml;
using System.Xml.Linq;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Web.Services
{
	internal sealed class DiscoveryClientProtocolPackage
	{
		#region Constructors

		internal DiscoveryClientProtocolPackage()
		{
		}
		
		#endregion // Constructors

		#region Fields

		/// <summary>
		/// Pack writes this file and Unpack reads it back, so both depend on this name. ComputeHash
		/// leaves its part out.
		/// </summary>
		private static readonly string discoTopLevelFileName = "Reference.map";

		#endregion // Fields

		#region Methods

		internal static byte[] Pack(DiscoveryClientProtocol protocol)
		{
			byte[] buffer = null;

			var path = DiscoveryClientProtocolPackage.CreateTempPath();
			try
			{
				// WriteAll puts the map and each document as files directly in path.
				// Directory.GetFiles does not recurse, so only that top level is packed.
				protocol.WriteAll(path, DiscoveryClientProtocolPackage.discoTopLevelFileName);

				using (MemoryStream stream = new MemoryStream(4096))
				{
					using (Package package = Package.Open(stream, FileMode.Create))
					{
						foreach (string file in Directory.GetFiles(path))
						{
							var data = File.ReadAllBytes(file);
							// The part URI is the bare file name, so 'Reference.map' becomes
							// '/Reference.map' at the package root.
							Uri uri = PackUriHelper.CreatePartUri(new Uri(Path.GetFileName(file), UriKind.Relative));
							package.CreatePart(uri, "text/xml").GetStream().Write(data, 0, data.Length);
						}
					}
					stream.Flush();
					stream.Position = 0;
					// The package was disposed above, which writes its contents into the stream.
					// ToArray copies the whole buffer whatever Position is.
					buffer = stream.ToArray();
				}
			}
			catch (Exception)
			{
				throw;
			}
			finally
			{
				DiscoveryClientProtocolPackage.ClearTempPath(path);
			}

			return buffer;
		}

		internal static DiscoveryClientProtocol Unpack(byte[] data)
		{
			DiscoveryClientProtocol protocol = null;

			string path = DiscoveryClientProtocolPackage.CreateTempPath();
			try
			{
				using (MemoryStream memoryStream = new MemoryStream(data))
				{
					using (Package package = Package.Open(memoryStream, FileMode.Open))
					{
						foreach (PackagePart part in package.GetParts())
						{
							// GetComponents needs an absolute URI, so the relative part URI is
							// first resolved against an absolute base. For example,
							// '/Reference.map' gives the file name 'Reference.map'.
							Uri u = new Uri(new Uri("foo://host"), part.Uri);
							string filename = Path.GetFileName(u.GetComponents(UriComponents.Path, UriFormat.Unescaped));
							using (Stream stream = File.OpenWrite(Path.Combine(path, filename)))
							{
								DiscoveryClientProtocolPackage.CopyStream(part.GetStream(), stream);
							}
						}
					}
				}
				protocol = new DiscoveryClientProtocol();
				// ReadAll loads the map and the files it lists from this directory, so every part
				// must be written first. The finally block deletes the directory only after this
				// call.
				protocol.ReadAll(Path.Combine(path, DiscoveryClientProtocolPackage.discoTopLevelFileName));
			}
			catch (Exception)
			{
				throw;
			}
			finally
			{
				DiscoveryClientProtocolPackage.ClearTempPath(path);
			}

			return protocol;
		}

		internal static byte[] ComputeHash(byte[] data)
		{
			byte[] result = null;

			string path = DiscoveryClientProtocolPackage.CreateTempPath();
			try
			{
				// The map part is skipped, so only the documents feed the output.
				var ignoredUri = PackUriHelper.CreatePartUri(new Uri(DiscoveryClientProtocolPackage.discoTopLevelFileName, UriKind.Relative));
				using (MemoryStream hashStream = new MemoryStream(4096))
				{
					using (MemoryStream memoryStream = new MemoryStream(data))
					{
						using (Package package = Package.Open(memoryStream, FileMode.Open))
						{
							foreach (PackagePart part in package.GetParts())
							{
								if (ignoredUri != part.Uri)
								{
									try
									{
										// Parts that load as XML are written in reserialized form.
										// Insignificant whitespace in the source bytes then does
										// not change the output.
										XDocument document = XDocument.Load(XmlReader.Create(part.GetStream()));
										document.Normalize();
										document.Save(new StreamWriter(hashStream));
									}
									catch
									{
										// A part that fails to parse as XML is appended as raw
										// bytes.
										DiscoveryClientProtocolPackage.CopyStream(part.GetStream(), hashStream);
									}
								}
							}
							hashStream.Flush();
							hashStream.Position = 0;
							result = hashStream.ToArray();
						}
					}
				}
			}
			catch (Exception)
			{
				throw;
			}
			finally
			{
				DiscoveryClientProtocolPackage.ClearTempPath(path);
			}

			return result;
		}

		private static string CreateTempPath()
		{
			// Each call gets its own randomly named folder under the temp path.
			string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
			Directory.CreateDirectory(path);
			return path;
		}

		private static void ClearTempPath(string path)
		{
			Directory.Delete(path, recursive: true);
		}

		/// <summary>
		/// Copies in 4096-byte chunks from the source's current position until Read returns 0.
		/// </summary>
		private static void CopyStream(Stream source, Stream target)
		{
			byte[] buffer = new byte[4096];
			int bytesRead = 0;
			while ((bytesRead = source.Read(buffer, 0, 4096)) > 0)
			{
				target.Write(buffer, 0, bytesRead);
			}
		}

		#endregion // Methods
	}
}
