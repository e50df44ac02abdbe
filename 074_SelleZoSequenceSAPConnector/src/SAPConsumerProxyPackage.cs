/*
 * Stores a Definitions model as XML in an in-memory Open Packaging Conventions package that holds
 * one part named ERPContext.erp, and reads it back. Pack and Unpack are inverses over that part.
 * ComputeHash opens the same part and returns its stored XML bytes. Any exception reaches the
 * caller unchanged.
 */
namespace SelleZo.Sequence.SAPConnector {
	using System;
	using System.IO;
	using System.IO.Packaging;
	using System.Xml;

	using SelleZo.Sequence.SAPConnector.Models;


	internal sealed class SAPConsumerProxyPackage {
		private static readonly string fileName = "ERPContext.erp";


		internal SAPConsumerProxyPackage() {
		}


		internal static byte[] Pack(Definitions definitions) {
			byte[] result = null;

			try {
				using (MemoryStream output = new MemoryStream(4096)) {
					// The package is closed by its using block before ToArray runs, because a
					// Package writes its archive content to the stream when closed. Reading the
					// bytes inside the block would give an incomplete archive.
					using (Package package = Package.Open(output, FileMode.Create)) {
						Uri partUri = PackUriHelper.CreatePartUri(new Uri(fileName, UriKind.Relative));

						// The part gets the text/xml content type, while Unpack finds the part
						// only by its URI.
						using (Stream stream = package.CreatePart(partUri, System.Net.Mime.MediaTypeNames.Text.Xml).GetStream()) {
							using (XmlWriter writer = XmlWriter.Create(stream)) {
								definitions.WriteXml(writer);
							}
						}
					}

					output.Flush();
					output.Position = 0;

					result = output.ToArray();
				}
			}
			catch {
				throw;
			}

			return result;
		}


		internal static Definitions Unpack(byte[] data) {
			Definitions result = null;

			try {
				using (MemoryStream stream = new MemoryStream(data)) {
					// FileMode.Open expects bytes produced by Pack. A package without the
					// ERPContext.erp part makes GetPart throw.
					using (Package package = Package.Open(stream, FileMode.Open)) {
						Uri partUri = PackUriHelper.CreatePartUri(new Uri(fileName, UriKind.Relative));

						using (Stream input = package.GetPart(partUri).GetStream()) {
							using (XmlReader reader = XmlReader.Create(input)) {
								result = new Definitions();
								result.ReadXml(reader);
							}
						}
					}
				}
			}
			catch {
				throw;
			}

			return result;
		}


		/// <summary>
		/// Returns the uncompressed XML bytes of the part as read back from the package, not the
		/// package bytes themselves.
		/// </summary>
		internal static byte[] ComputeHash(byte[] data) {
			byte[] result = null;

			try {
				using (MemoryStream output = new MemoryStream(4096)) {
					using (MemoryStream stream = new MemoryStream(data)) {

						using (Package package = Package.Open(stream, FileMode.Open)) {
							Uri partUri = PackUriHelper.CreatePartUri(new Uri(fileName, UriKind.Relative));

							using (Stream input = package.GetPart(partUri).GetStream()) {
								CopyStream(input, output);
								output.Flush();
								output.Position = 0;
								result = output.ToArray();
							}
						}
					}
				}
			}
			catch {
				throw;
			}

			return result;
		}


		private static void CopyStream(Stream source, Stream target) {
			byte[] buffer = new byte[4096];
			int count = 0;

			// Copies in 4096-byte chunks until Read returns 0 at end of stream. A short read
			// writes only the count bytes actually read.
			while ((count = source.Read(buffer, 0, 4096)) > 0) {
				target.Write(buffer, 0, count);
			}
		}
	}
}
