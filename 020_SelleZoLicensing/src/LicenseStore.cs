/*
 * A static entry point that forwards every call to one FileLicenseStore, so the licensing classes
 * reach storage through this class without creating a store themselves.
 */
namespace SelleZo.Licensing
{
    using System;
    using SelleZo.Licensing.Activation;

    /// <summary>
    /// The installed licenses and pending license server requests of the applications.
    /// </summary>
    internal static class LicenseStore
    {
        /// <summary>
        /// One instance serves all callers, and since FileLicenseStore has no fields, the calls
        /// share no state through it.
        /// </summary>
        private static ILicenseStore store = new FileLicenseStore();

        public static SignedLicense GetLicense(string appLocation, string filename, Guid productGuid)
        {
            // Returns null when the file is missing or belongs to another product.
            return store.GetLicense(appLocation, filename, productGuid);
        }

        public static void AddLicense(string appLocation, SignedLicense license)
        {
            store.AddLicense(appLocation, license);
        }

        public static void SaveServerRequest(string appLocation, SignedLicense license, LicenseRequest request)
        {
            store.SaveServerRequest(appLocation, license, request);
        }

        public static SignedLicense[] GetLicenses(string appLocation)
        {
            return store.GetLicenses(appLocation);
        }

        public static void DeleteLicense(string appLocation, SignedLicense license)
        {
            store.DeleteLicense(appLocation, license);
        }
    }
}
