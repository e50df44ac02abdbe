using System;

namespace SelleZo.Sequence.Deployment.Analytics
{
    /// <summary>
    /// Represents a data stream import definition.
    /// </summary>
    public class DataStreamImportDefinition : DataStreamDeploymentDefinition, IDisposable
    {
        /// <summary>
        /// Stays null until assigned elsewhere in this class; callers of Package must handle null,
        /// including after ResetPackage.
        /// </summary>
        private byte[] package = null;

        internal DataStreamImportDefinition(string packagePath, string sharedResourcesPath, Guid dataStreamId, string objectsXml, DataStreamImportType importType) : base(packagePath, sharedResourcesPath, dataStreamId)
        {
            this.ImportType = importType;
            // Web service compilation is on by default; callers turn it off by setting the
            // property.
            CompileWebService = true;
            ObjectsXml = objectsXml;
        }

        /// <summary>
        /// Gets the deployment package data.
        /// </summary>
        public byte[] Package
        {
            get { return package; }
        }

        /// <summary>
        /// Gets the import type.
        /// </summary>
        public DataStreamImportType ImportType { get; private set; }

        /// <summary>
        /// Gets or sets a value indicating whether the data stream web service should be compiled or not.
        /// </summary>
        public bool CompileWebService { get; set; }

        /// <summary>
        /// Internal, so the objects XML passed at construction is never exposed outside the
        /// assembly.
        /// </summary>
        internal string ObjectsXml { get; private set; }

        /// <summary>
        /// Resets the deployment package.
        /// </summary>
        public void ResetPackage()
        {
            package = null;
        }

        /// <summary>
        /// Explicit implementation, so disposal is reached only through an IDisposable reference or
        /// a using block; it just drops the package bytes.
        /// </summary>
        void IDisposable.Dispose()
        {
            ResetPackage();
        }
    }
}
