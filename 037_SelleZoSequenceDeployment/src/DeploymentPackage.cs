/*
 * Wraps a zip package that is held entirely in a MemoryStream, for building an export or for
 * reading an import, depending on the flag passed to the constructor. In import mode the whole
 * source, a byte array or a file, is loaded into memory and opened with FileMode.Open, and the
 * engine and storage time zones are then read from the system-settings part. In export mode an
 * empty package is created, and the version and time zones come from the running engine. AddFile
 * stores files as text/xml parts and raises PackageFileAdded for each; GetFileStream and
 * ExtractFile read them back. ToByteArray closes the package to get the finished bytes, so it must
 * be the last call when building an export.
 */
namespace SelleZo.Sequence.Deployment
{
	using System;
	using System.IO;
    using System.Xml;
	using System.Xml.XPath;
	using System.Xml.Schema;
	using System.IO.Packaging;
	using Engine = SelleZo.Sequence.Runtime;
	using SelleZo.Sequence.Deployment.Utility;
	using SelleZo.Sequence.Utility;

	using DeploymentUtility = SelleZo.Sequence.Deployment.Utility;

	internal sealed class DeploymentPackage : IDisposable
	{
		/// <summary>
		/// Fixed at construction; the three setters and the two Get...TimeZoneInfo methods act only
		/// when this is true.
		/// </summary>
		private readonly bool isImport;

		//source
		private ProductVersion productVersion;
		/// <summary>
		/// In import mode these start null and are filled from the package's system settings; in
		/// export mode both hold the engine's time zone.
		/// </summary>
		private TimeZoneInfo engineTimeZone;
		private TimeZoneInfo storageTimeZone;

		/// <summary>
		/// Upper bound for CopyStream's buffer; a stream shorter than this gets a buffer of its own
		/// length.
		/// </summary>
		private const long bufferSize = 4096;
		internal const long maxFileSize = 2097152L; // 2MB

		/// <summary>
		/// Backing store for the zip in both modes.
		/// </summary>
		private MemoryStream exportStream = null;
		private ZipPackage package = null;

		internal event EventHandler<DeploymentPackageEventArgs> PackageFileAdded;

		internal DeploymentPackage(byte[] package, bool isImport)
		{
			this.isImport = isImport;
			if (isImport)
			{
				this.exportStream = new MemoryStream(package);
				this.exportStream.Position = 0;
				this.package = (ZipPackage)Package.Open(this.exportStream, FileMode.Open);

				// The version starts empty and is set later through SetProductVersion. The
				// time-zone fields are still null here, so the getters go on to read them from the
				// package.
				this.productVersion = ProductVersion.Empty;
				this.engineTimeZone = this.GetPackageEngineTimeZoneInfo();
				this.storageTimeZone = this.GetPackageStorageTimeZoneInfo();
			}
			else
			{
				this.exportStream = new MemoryStream();
				this.package = (ZipPackage)Package.Open(this.exportStream, FileMode.OpenOrCreate);

				this.productVersion = ProductVersion.GetCurrentVerion();
				// An export records the engine's time zone as both the engine zone and the storage
				// zone.
				this.engineTimeZone = Engine.WorkflowEngineExtensions.GetEngineTimeZone(Engine.WorkflowRuntime.Engine);
				this.storageTimeZone = Engine.WorkflowEngineExtensions.GetEngineTimeZone(Engine.WorkflowRuntime.Engine);
			}
		}

		internal DeploymentPackage(string packagePath, bool isImport)
		{
			this.PackagePath = packagePath;
			this.isImport = isImport;
			
			if (isImport)
			{
				// The whole file is read into memory, so the package does not keep the file on
				// disk open.
				byte[] allBytes = File.ReadAllBytes(packagePath);
				this.exportStream = new MemoryStream(allBytes);
				this.exportStream.Position = 0;
				this.package = (ZipPackage)Package.Open(this.exportStream, FileMode.Open);

				this.productVersion = ProductVersion.Empty;
				this.engineTimeZone = this.GetPackageEngineTimeZoneInfo();
				this.storageTimeZone = this.GetPackageStorageTimeZoneInfo();
			}
			else
			{
				this.exportStream = new MemoryStream();
				this.package = (ZipPackage)Package.Open(this.exportStream, FileMode.OpenOrCreate);

				this.productVersion = ProductVersion.GetCurrentVerion();
				this.engineTimeZone = Engine.WorkflowEngineExtensions.GetEngineTimeZone(Engine.WorkflowRuntime.Engine);
				this.storageTimeZone = Engine.WorkflowEngineExtensions.GetEngineTimeZone(Engine.WorkflowRuntime.Engine);
			}
		}

		internal ProductVersion ProductVersion
		{
			get
			{
				return productVersion;
			}
		}

		internal TimeZoneInfo EngineTimeZone
		{
			get
			{
				return this.engineTimeZone;
			}
		}

		internal string PackagePath { get; private set; }

		#region Methods

		/// <summary>
		/// Ignored in export mode, where the version and time zones stay those of the running
		/// engine.
		/// </summary>
		internal void SetProductVersion(ProductVersion productVersion)
		{
			if (isImport)
			{
				this.productVersion = productVersion;
			}
		}

		internal void SetEngineTimeZoneInfo(TimeZoneInfo timeZoneInfo)
		{
			if (isImport)
			{
				this.engineTimeZone = timeZoneInfo;
			}
		}

		internal void SetStorageTimeZoneInfo(TimeZoneInfo timeZoneInfo)
		{
			if (isImport)
			{
				this.storageTimeZone = timeZoneInfo;
			}
		}

		internal TimeZoneInfo GetPackageEngineTimeZoneInfo()
		{
			// Once a zone is found, later calls return it without reading the package again. A
			// missing settings part, a missing element, or an id this machine does not know all
			// leave the field null, because the catch swallows any failure.
			if (isImport && engineTimeZone == null)
			{
				XmlDocument objectsXml = null;

				if (this.FileExists(Rs.FileNameSystemSettings))
				{
					objectsXml = new XmlDocument();
					using (var xr = XmlReaderUtil.CreateSafeXmlReader(this.GetFileStream(Rs.FileNameSystemSettings)))
					{
						objectsXml.Load(xr);
					}
					var node = objectsXml.SelectSingleNode("//" + Rs.XmlElementEngineTimeZoneInfo);
					try
					{
						engineTimeZone = TimeZoneInfo.FindSystemTimeZoneById(node.InnerText);
					}
					catch
					{
						// do nothing, timeZone not available
					}
				}
			}

			return engineTimeZone;
		}

		internal TimeZoneInfo GetPackageStorageTimeZoneInfo()
		{
			// Same lookup as the engine zone, but for the storage-time-zone element of the same
			// settings part.
			if (isImport && storageTimeZone == null)
			{
				XmlDocument objectsXml = null;

				if (this.FileExists(Rs.FileNameSystemSettings))
				{
					objectsXml = new XmlDocument();
					using (var xr = XmlReaderUtil.CreateSafeXmlReader(this.GetFileStream(Rs.FileNameSystemSettings)))
					{
						objectsXml.Load(xr);
					}
					var node = objectsXml.SelectSingleNode("//" + Rs.XmlElementStorageTimeZoneInfo);
					try
					{
						storageTimeZone = TimeZoneInfo.FindSystemTimeZoneById(node.InnerText);
					}
					catch
					{
						// do nothing, timeZone not available
					}
				}
			}

			return storageTimeZone;
		}

		internal byte[] ToByteArray()
		{
			// Closing writes out the zip so that the stream holds the complete archive.
			this.package.Close();
			return this.exportStream.ToArray();
		}

		internal long Length
		{
			get
			{
				if (this.exportStream != null)
				{
					return this.exportStream.Length;
				}
				else
				{
					return 0;
				}
			}
		}

		/// <summary>
		/// Copies a file from disk into the package under destinationFolder, replacing any part
		/// with the same name. A missing source file and any failure while adding both surface as
		/// AddFileToPackageException with the source path; in the second case the original error is
		/// kept as the inner exception.
		/// </summary>
		internal void AddFile(String originalFilePath, String destinationFolder)
		{
			if (File.Exists(originalFilePath))
			{
				try
				{
					var destinationFilePath = string.IsNullOrEmpty(destinationFolder) ? Path.GetFileName(originalFilePath) : destinationFolder + "\\" + Path.GetFileName(originalFilePath);
					var partUri = PackUriHelper.CreatePartUri(new Uri(destinationFilePath, UriKind.Relative));

					// Deleting first lets a repeated path replace the part; CreatePart would throw
					// on an existing part.
					if (this.package.PartExists(partUri))
					{
						this.package.DeletePart(partUri);
					}

					PackagePart packagePart = this.package.CreatePart(partUri, "text/xml", CompressionOption.Normal);

					using (var inputStream = new FileStream(originalFilePath, FileMode.Open, FileAccess.Read))
					{
						// The size check runs on the open source before anything is written into
						// the new part.
						DeploymentGuard.MaximumPackageFileSize(inputStream.Length);

						using (var outputStream = packagePart.GetStream())
						{
							CopyStream(inputStream, outputStream);
						}
					}

					this.OnPackageItemAdded(new DeploymentPackageEventArgs { PackagedItemPath = destinationFilePath });
				}
				catch (Exception e)
				{
					throw DeploymentUtility.DeploymentThrowUtil.AddFileToPackageException(string.Format(Rs.ExDeploymentPackageAddFileToPackage, originalFilePath), e);
				}
			}
			else
			{
				throw DeploymentUtility.DeploymentThrowUtil.AddFileToPackageException(string.Format(Rs.ExDeploymentPackageFileNotFound, originalFilePath));
			}
		}

		internal void AddFile(String destinationFileName, Stream stream)
		{
			AddFile(destinationFileName, string.Empty, stream);
		}

		/// <summary>
		/// Works like the disk overload, but the data comes from the caller's stream, read from its
		/// current position; the caller keeps the stream and must dispose it.
		/// </summary>
		internal void AddFile(String destinationFileName, String destinationFolder, Stream stream)
		{
			try
			{
				var destinationFilePath = string.IsNullOrEmpty(destinationFolder) ? destinationFileName : destinationFolder + "\\" + destinationFileName;
				var partUri = PackUriHelper.CreatePartUri(new Uri(destinationFilePath, UriKind.Relative));

				if (this.package.PartExists(partUri))
				{
					this.package.DeletePart(partUri);
				}

				PackagePart packagePart = this.package.CreatePart(partUri, "text/xml", CompressionOption.Normal);

				using (var outputStream = packagePart.GetStream())
				{
					CopyStream(stream, outputStream);
				}

				this.OnPackageItemAdded(new DeploymentPackageEventArgs { PackagedItemPath = destinationFilePath });
			}
			catch (Exception e)
			{
				throw DeploymentUtility.DeploymentThrowUtil.AddFileToPackageException(string.Format(Rs.ExDeploymentPackageAddFileToPackage, destinationFileName), e);
			}
		}

		/// <summary>
		/// Returns an in-memory copy of the part, rewound to position 0. When the part is absent
		/// the result is an empty stream, not null, so callers check FileExists first.
		/// </summary>
		internal Stream GetFileStream(String filePath)
		{
			MemoryStream returnStream = new MemoryStream();
			Uri partUri = PackUriHelper.CreatePartUri(new Uri(filePath, UriKind.Relative));
			if (this.package.PartExists(partUri))
			{
				CopyStream(this.package.GetPart(partUri).GetStream(), returnStream);
			}
			returnStream.Flush();
			returnStream.Seek(0, SeekOrigin.Begin);
			return returnStream;
		}

		/// <summary>
		/// The part name is packagePath followed by the destination's file name, so packagePath
		/// must end with a slash. For example, packagePath "/docs/" with destination "C:\x\a.txt"
		/// looks up part "/docs/a.txt". Nothing happens if the part is missing.
		/// </summary>
		internal void ExtractFile(string packagePath, string destinationPath)
		{
			FileInfo file = new FileInfo(destinationPath);

			Uri partUri = PackUriHelper.CreatePartUri(new Uri(packagePath + file.Name, UriKind.Relative));

			if (this.package.PartExists(partUri))
			{
				PackagePart packagePart = this.package.GetPart(partUri);

				if (!file.Directory.Exists)
				{
					Directory.CreateDirectory(file.Directory.FullName);
				}

				// OpenOrCreate keeps an existing file's bytes; CopyStream's final SetLength trims
				// what is left over when the old file was longer.
				using (var outputStream = new FileStream(destinationPath, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None))
				{
					CopyStream(packagePart.GetStream(FileMode.Open), outputStream);
				}
			}
		}

		internal bool FileExists(String fileName, String destinationFolder)
		{
			// Folder and name are joined with no separator, so destinationFolder must end with a
			// slash.
			Uri partUri = PackUriHelper.CreatePartUri(new Uri(destinationFolder + fileName, UriKind.Relative));
			return this.package.PartExists(partUri);
		}

		internal bool FileExists(String fileName)
		{
			return FileExists(fileName, "/");
		}

		#endregion

		#region Helper Methods

		/// <summary>
		/// Copies from the input's current position to its end, using a buffer of min(length, 4096)
		/// bytes. A 10000-byte input is read as 4096, 4096 and 1808 bytes. An empty input gets a
		/// zero-length buffer, so the first Read returns 0 and nothing is copied. If the output can
		/// seek and write, its length is then set to the bytes written.
		/// </summary>
		private static void CopyStream(Stream inputStream, Stream outputStream)
		{
			Byte[] buffer = new Byte[inputStream.Length < DeploymentPackage.bufferSize ? inputStream.Length : DeploymentPackage.bufferSize];
			int bytesRead = 0;
			long bytes = 0;
			while ((bytesRead = inputStream.Read(buffer, 0, buffer.Length)) != 0)
			{
				(outputStream).Write(buffer, 0, bytesRead);
				bytes += bytesRead;
			}
			if ((outputStream).CanSeek && (outputStream).CanWrite)
			{
				(outputStream).SetLength(bytes);
			}
		}

		/// <summary>
		/// Passes the package-relative path of the added file to any handlers; with no handlers
		/// nothing is raised.
		/// </summary>
		private void OnPackageItemAdded(DeploymentPackageEventArgs e)
		{
			if (PackageFileAdded != null)
			{
				PackageFileAdded(this, e);
			}
		}

		#endregion

		/// <summary>
		/// Only the package is closed; exportStream is not disposed here.
		/// </summary>
		public void Dispose()
		{
			if (package != null)
			{
				this.package.Close();
			}
		}
	}
}
