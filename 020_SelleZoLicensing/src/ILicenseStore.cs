/*
 * Internal contract for storing signed licenses per application location. It looks a license up by
 * file name and product GUID, lists, adds and deletes licenses, and saves a server request
 * together with a license.
 */
namespace SelleZo.Licensing
{
    using System;
    using SelleZo.Licensing;
    using SelleZo.Licensing.Activation;
    using SelleZo.Licensing.Constraints;

    internal interface ILicenseStore
    {
        SignedLicense GetLicense(string appLocation, string filename, Guid productGuid);
        void AddLicense(string appLocation, SignedLicense license);
        void SaveServerRequest(string appLocation, SignedLicense license, LicenseRequest  request);
        SignedLicense[] GetLicenses(string appLocation);
        void DeleteLicense(string appLocation, SignedLicense license);
    }

}
