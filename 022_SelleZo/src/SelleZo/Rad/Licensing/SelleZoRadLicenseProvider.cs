using System;
using System.ComponentModel;

namespace SelleZo.Rad.Licensing
{
    /// <summary>
    /// Licence provider named by the controls' LicenseProvider attribute. No key ships with the
    /// library, so it grants no licence: LicenseManager.IsValid is false and Validate throws.
    /// </summary>
    public class SelleZoRadLicenseProvider : LicenseProvider
    {
        public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions)
        {
            if (allowExceptions)
            {
                throw new LicenseException(type, instance, "No valid licence was found for " + type.FullName + ".");
            }
            return null;
        }
    }
}
