using SelleZo.Sequence.DataStreams.Data;
using SelleZo.Sequence.Runtime;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SelleZo.Sequence.DataStreams.Packaging
{
    /// <summary>
    /// The package provider the dataStreams section names: reads and stores data stream packages
    /// through the engine's data stream package data provider (persistence section), and makes the
    /// package a data stream is saved in.
    /// </summary>
    public sealed class DataStreamPackageProvider : IDataStreamPackageProvider
    {
        private readonly IWorkflowEngine engine;

        /// <summary>
        /// The data stream runtime creates the provider while its engine starts, so the engine of
        /// the current scope is the one whose package store it uses.
        /// </summary>
        public DataStreamPackageProvider()
        {
            this.engine = WorkflowRuntime.Engine;
        }

        private IDataStreamPackageDataProvider Store
        {
            get { return this.engine.GetDataProviderWithCheck<IDataStreamPackageDataProvider>(); }
        }

        public IEnumerable<DataStreamPackage> GetDataStreamPackages()
        {
            return Store.GetDataStreamsPackages();
        }

        /// <summary>
        /// Matches "Container/Name" exactly, as the runtime's description provider does; null when
        /// no package has that name.
        /// </summary>
        public DataStreamPackage GetDataStreamPackage(string qualifiedName)
        {
            return Store.GetDataStreamsPackages().SingleOrDefault(p => p.QualifiedName == qualifiedName);
        }

        public DataStreamPackage GetDataStreamPackage(Guid dataStreamId)
        {
            return Store.GetDataStreamPackage(dataStreamId);
        }

        /// <summary>
        /// The package is named after the data stream and takes its id, container, description,
        /// alias and audit fields; it has no parts until the caller saves them with it.
        /// </summary>
        public DataStreamPackage CreateDataStreamPackage(DataStream dataStream)
        {
            var package = new StoredDataStreamPackage(dataStream.Id, dataStream.Name, Store);
            package.Container = dataStream.Container;
            package.Description = dataStream.Description;
            package.Alias = dataStream.Alias;
            package.CreatedById = dataStream.CreatedById;
            package.CreatedAt = dataStream.CreatedAt;
            package.UpdatedById = dataStream.UpdatedById;
            package.UpdatedAt = dataStream.UpdatedAt;
            return package;
        }

        /// <summary>
        /// Stores the package with its data stream part and every element part it holds.
        /// </summary>
        public void AddDataStreamPackage(DataStreamPackage package)
        {
            Store.AddDataStreamPackage(package, ((StoredDataStreamPackage)package).AllParts.Cast<IDataStreamPackagePart>().ToList());
        }

        /// <summary>
        /// Writes the package's parts over the stored ones: a part whose id is stored is modified,
        /// one whose id is not is added, and a stored part the package no longer holds is deleted.
        /// </summary>
        public void UpdatePackage(DataStreamPackage package)
        {
            var store = Store;
            var current = ((StoredDataStreamPackage)package).AllParts.ToList();
            var stored = store.GetDataStreamPackageParts(package);

            var added = current.Where(p => !stored.Any(s => s.Id == p.Id)).Cast<IDataStreamPackagePart>().ToList();
            var modified = current.Where(p => stored.Any(s => s.Id == p.Id)).Cast<IDataStreamPackagePart>().ToList();
            var deleted = stored.Where(s => !current.Any(p => p.Id == s.Id)).Cast<IDataStreamPackagePart>().ToList();

            store.UpdateDataStreamPackage(package, added, modified, deleted);
        }
    }
}
