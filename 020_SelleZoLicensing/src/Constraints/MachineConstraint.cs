namespace SelleZo.Licensing.Constraints
{
    using System;
    using System.Collections;
    using System.Net.NetworkInformation;
    using SelleZo.Licensing;
    using SelleZo.Licensing.Utils;

    /// <summary>
    ///  Constrains the license to the machine whose hardware hash it holds.
    /// </summary>
    public class MachineConstraint : HashedValueConstraint
    {
        public MachineConstraint(License license) : base(license)
        {
        }

        /// <summary>
        /// Returns the hash (with the default method) of this machine's identity: its name and the
        /// sorted physical addresses of its network interfaces other than loopback.
        /// </summary>
        public static byte[] GetHardwareHash()
        {
            try
            {
                return ComputeHash(GetHardwareIdentity(), DefaultMethod);
            }
            catch (Exception e)
            {
                ThrowUtil.ThrowLicenseException(ResourceStrings.ValErrorMachineConstraintFailedToReadHardwareHash, e);
                return null;
            }
        }

        private static string GetHardwareIdentity()
        {
            ArrayList addresses = new ArrayList();
            foreach (NetworkInterface networkInterface in NetworkInterface.GetAllNetworkInterfaces())
            {
                if (networkInterface.NetworkInterfaceType == NetworkInterfaceType.Loopback)
                    continue;

                string address = networkInterface.GetPhysicalAddress().ToString();
                if (address.Length > 0 && !addresses.Contains(address))
                    addresses.Add(address);
            }
            addresses.Sort(StringComparer.Ordinal);
            addresses.Insert(0, Environment.MachineName);
            return String.Join("|", (string[])addresses.ToArray(typeof(string)));
        }

        /// <summary>
        /// Passes when the stored hash matches the hash of this machine's identity.
        /// </summary>
        public override void Validate(LicenseValidationManager manager)
        {
            bool match;
            try
            {
                match = VerifyHash(GetHardwareIdentity());
            }
            catch (Exception e)
            {
                manager.Errors.Add(new LicenseValidationError(ResourceStrings.ValErrorMachineConstraintFailedToReadHardwareHash, e));
                return;
            }

            if (!match)
            {
                manager.Errors.Add(new LicenseValidationError(ResourceStrings.ValErrorMachineConstraint));
            }
        }
    }
}
