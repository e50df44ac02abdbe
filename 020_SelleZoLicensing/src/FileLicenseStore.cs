/*
 * Stores licenses as files in an application folder and collects license server requests in one
 * XML package file there. Licenses are read from .lic files by a shared loader that also records
 * each file's name on the license. AddLicense and DeleteLicense then use that name to find the
 * file again. SaveServerRequest reads any existing package, appends the request to the array for
 * its kind and rewrites the whole file.
 */
namespace SelleZo.Licensing
{
    using System;
    using System.Collections;
    using System.IO;
    using System.Xml;
    using System.Xml.Serialization;
    using SelleZo.Licensing.Activation;

    /// <summary>
    /// Keeps each license as a .lic file in the application folder, and the requests still to be
    /// sent to the license server in one request package file beside them.
    /// </summary>
    internal sealed class FileLicenseStore : ILicenseStore
    {
        /// <summary>
        /// A fixed name, so all requests for one application folder go into the same file.
        /// </summary>
        internal const string RequestPackageFileName = "LicenseRequestPackage.xml";

        /// <summary>
        /// Returns the license stored in the file, or null when there is no such file or the
        /// license is for another product.
        /// </summary>
        public SignedLicense GetLicense(string appLocation, string filename, Guid productGuid)
        {
            string path = Path.Combine(appLocation, filename);
            // A missing file gives null rather than an exception, but a file that exists and
            // cannot be parsed still throws from Load.
            if (!File.Exists(path))
                return null;

            SignedLicense license = Load(path);
            // A license without a product also gives null, so callers cannot tell it apart from a
            // missing file.
            if (license.Product == null || license.Product.Guid != productGuid)
                return null;

            return license;
        }

        public void AddLicense(string appLocation, SignedLicense license)
        {
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            // The target name comes from license.FileName, and an existing file of that name is
            // overwritten.
            using (XmlWriter writer = XmlWriter.Create(Path.Combine(appLocation, license.FileName), settings))
            {
                license.WriteXmlTo(writer);
            }
        }

        /// <summary>
        /// Adds the request to the application's request package, creating the package file when
        /// there is none.
        /// </summary>
        public void SaveServerRequest(string appLocation, SignedLicense license, LicenseRequest request)
        {
            string path = Path.Combine(appLocation, RequestPackageFileName);
            XmlSerializer serializer = new XmlSerializer(typeof(LicenseRequestPackage));
            LicenseRequestPackage package = new LicenseRequestPackage();
            // Without an existing file a new package is used, and Append treats any null array in
            // it as empty.
            if (File.Exists(path))
            {
                using (Stream stream = File.OpenRead(path))
                {
                    package = (LicenseRequestPackage)serializer.Deserialize(stream);
                }
            }

            // A request of any other kind matches no branch, and the package is still rewritten
            // unchanged.
            if (request is ActivationRequest)
                package.ActivationRequests = (ActivationRequest[])Append(package.ActivationRequests, request, typeof(ActivationRequest));
            else if (request is ReactivationRequest)
                package.ReactivationRequests = (ReactivationRequest[])Append(package.ReactivationRequests, request, typeof(ReactivationRequest));
            else if (request is DeactivationRequest)
                package.DeactivationRequests = (DeactivationRequest[])Append(package.DeactivationRequests, request, typeof(DeactivationRequest));

            // File.Create truncates the old file, so until Serialize finishes the package held in
            // memory is the only full copy.
            using (Stream stream = File.Create(path))
            {
                serializer.Serialize(stream, package);
            }
        }

        public SignedLicense[] GetLicenses(string appLocation)
        {
            ArrayList licenses = new ArrayList();
            // Every .lic file in the folder is loaded, whatever its product, and one unreadable
            // file makes the whole call throw.
            foreach (string path in Directory.GetFiles(appLocation, "*.lic"))
            {
                licenses.Add(Load(path));
            }
            return (SignedLicense[])licenses.ToArray(typeof(SignedLicense));
        }

        public void DeleteLicense(string appLocation, SignedLicense license)
        {
            File.Delete(Path.Combine(appLocation, license.FileName));
        }

        private static SignedLicense Load(string path)
        {
            SignedLicense license = new SignedLicense();
            license.LoadXml(File.ReadAllText(path));
            // FileName is set between SetReadOnlyInternal(false) and SetReadOnlyInternal(true).
            license.SetReadOnlyInternal(false);
            // Only the file name, not the full path, is kept; AddLicense and DeleteLicense combine
            // it with the folder again.
            license.FileName = Path.GetFileName(path);
            license.SetReadOnlyInternal(true);
            return license;
        }

        private static Array Append(Array items, object item, Type type)
        {
            // Copying into an ArrayList and back yields a new array one item longer, typed by type
            // so the caller's cast succeeds; for example two activation requests become three.
            ArrayList list = items == null ? new ArrayList() : new ArrayList(items);
            list.Add(item);
            return list.ToArray(type);
        }
    }
}
