using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.DataStreams.Data;
using SelleZo.Sequence.DataStreams.Packaging;
using SelleZo.Sequence.Runtime;

namespace SystemDatabase
{
	/// <summary>
	/// The system database's stand-in: its store of data stream packages, kept in memory for the life of the process:
	/// the packages the data stream design service saves and their parts (a package's data stream part kept with the
	/// package, its other parts by kind), read back by the data stream runtime; a package's parts are added, replaced
	/// and deleted as an edit saves them, and a package deleted with its parts. No error is transient. Listed by name
	/// (the class is internal, as the store contracts are): "SystemDatabase.MemoryDataStreamPackageDataProvider, SystemDatabase".
	/// </summary>
	internal sealed class MemoryDataStreamPackageDataProvider : IDataStreamPackageDataProvider, IRetryErrorDetectionPolicy
	{
		static readonly List<StoredDataStreamPackage> packages = new List<StoredDataStreamPackage>();
		static readonly List<DataStreamPackagePart> parts = new List<DataStreamPackagePart>();

		public void Initialize(NameValueCollection config)
		{
		}

		public bool IsTransient(Exception error) { return false; }

		public IRetryErrorDetectionPolicy ErrorDetection { get { return this; } }

		public DataStreamPackage GetDataStreamPackage(Guid dataStreamId)
		{
			lock (packages) return packages.Single(p => p.Id == dataStreamId);
		}

		public ICollection<DataStreamPackage> GetDataStreamsPackages()
		{
			lock (packages) return packages.Cast<DataStreamPackage>().ToList();
		}

		public ICollection<DataStreamPackagePart> GetDataStreamPackageParts(DataStreamPackage package)
		{
			lock (packages) return parts.Where(p => p.Package.Id == package.Id).ToList();
		}

		ICollection<IDataStreamPackagePart> IDataStreamPackageDataProvider.GetDataStreamPackageParts(Guid dataStreamId, DataStreamPackagePartKind kind)
		{
			lock (packages) return parts.Where(p => p.Package.Id == dataStreamId && p.Kind == kind).Cast<IDataStreamPackagePart>().ToList();
		}

		static void Add(StoredDataStreamPackage package, IEnumerable<IDataStreamPackagePart> added)
		{
			foreach (DataStreamPackagePart part in added)
			{
				if (part.Kind == DataStreamPackagePartKind.DataStream)
					package.DataStreamPart = part;
				else
					parts.Add(part);
			}
		}

		void IDataStreamPackageDataProvider.AddDataStreamPackage(IDataStreamPackage package, IEnumerable<IDataStreamPackagePart> added)
		{
			var stored = (StoredDataStreamPackage)package;
			lock (packages)
			{
				Add(stored, added);
				packages.Add(stored);
			}
		}

		void IDataStreamPackageDataProvider.UpdateDataStreamPackage(IDataStreamPackage package, IEnumerable<IDataStreamPackagePart> added, IEnumerable<IDataStreamPackagePart> modified, IEnumerable<IDataStreamPackagePart> deleted)
		{
			var stored = (StoredDataStreamPackage)package;
			lock (packages)
			{
				foreach (IDataStreamPackagePart part in (modified ?? new IDataStreamPackagePart[0]).Concat(deleted ?? new IDataStreamPackagePart[0]))
					parts.RemoveAll(p => p.Id == part.Id && p.Package.Id == stored.Id);
				Add(stored, (added ?? new IDataStreamPackagePart[0]).Concat(modified ?? new IDataStreamPackagePart[0]));
				if (!packages.Contains(stored))
				{
					packages.RemoveAll(p => p.Id == stored.Id);
					packages.Add(stored);
				}
			}
		}

		void IDataStreamPackageDataProvider.DeleteDataStreamPackage(IDataStreamPackage package)
		{
			lock (packages)
			{
				parts.RemoveAll(p => p.Package.Id == package.Id);
				packages.RemoveAll(p => p.Id == package.Id);
			}
		}
	}
}
