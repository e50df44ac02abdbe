using System;
using System.IO;
using System.Text;
using SelleZo.Licensing.Utils;
using System.Reflection;

namespace SelleZo.Licensing
{
	/// <summary>
	/// Use this attribute to tell where the license and public key information resides for a given product.
	/// </summary>
	/// <remarks>
	/// The licensing library considers that the <see cref="Guid"/> property identifies a product. 
	/// In other words, license files belong to this GUID.
	/// </remarks>
	[AttributeUsage(AttributeTargets.Assembly, AllowMultiple=false)]
	public sealed class LicensedProductAttribute : Attribute
	{
		string guid;
		string licenseFileName;
		string publicKeyFileName;
		bool useEmbedded;

		/// <summary>
        /// Constructs a <see cref="LicensedProductAttribute"/> object.
		/// </summary>
		/// <param name="guid">The product GUID.</param>
		/// <exception cref="ArgumentException">Always, since no license and public key file names are given.</exception>
		public LicensedProductAttribute(string guid) : this(guid, null, null)
		{
		}

		/// <summary>
        /// Constructs a <see cref="LicensedProductAttribute"/> object.
		/// </summary>
		/// <param name="guid">The product GUID.</param>
		/// <param name="licenseFileName">
		/// The embedded resource name (which identifies the license file). 
		/// </param>
		/// <param name="publicKeyFileName">
		/// The embedded resource name (which identifies the public key file). 
		/// </param>
		/// <exception cref="ArgumentException">If <paramref name="guid"/>, <paramref name="licenseFileName"/> or <paramref name="publicKeyFileName"/> is null or an empty string.</exception>
		public LicensedProductAttribute(string guid, string licenseFileName, string publicKeyFileName) : this(guid, licenseFileName, publicKeyFileName, false)
		{
		}

		/// <summary>
        /// Constructs a <see cref="LicensedProductAttribute"/> object.
		/// </summary>
		/// <param name="guid">The product GUID.</param>
		/// <param name="licenseFileName">
		/// The embedded resource name (which identifies the license file). 
		/// </param>
		/// <param name="publicKeyFileName">
		/// The embedded resource name (which identifies the public key file). 
		/// </param>
		/// <param name="alwaysUseEmbeddedLicense">
        /// By default, the licensing library loads the first license file it finds on the running folder. 
        /// This behaviour can be prevented by passing <c>true</c> through this argument.
		/// </param>
		/// <exception cref="ArgumentException">If <paramref name="guid"/>, <paramref name="licenseFileName"/> or <paramref name="publicKeyFileName"/> is null or an empty string.</exception>
		public LicensedProductAttribute(string guid, string licenseFileName, string publicKeyFileName, bool alwaysUseEmbeddedLicense)
		{
			// The names are checked in this order, so a missing GUID is reported before any
			// missing resource name. The one-argument constructor passes null names, so it always
			// fails here.
			if (StringUtil.IsNullOrEmpty(guid))
			{
				ThrowUtil.ThrowArgumentException("guid");
			}

			if (StringUtil.IsNullOrEmpty(licenseFileName))
			{
				ThrowUtil.ThrowArgumentException("licenseFileName");
			}

			if (StringUtil.IsNullOrEmpty(publicKeyFileName))
			{
				ThrowUtil.ThrowArgumentException("publicKeyFileName");
			}

			this.guid = guid;
			this.licenseFileName = licenseFileName;
			this.publicKeyFileName = publicKeyFileName;
			this.useEmbedded = alwaysUseEmbeddedLicense;
		}

		/// <summary>
		/// Gets the product GUID.
		/// </summary>
		public string Guid
		{
			get
			{
				return guid;
			}
		}

		/// <summary>
		/// Gets the embedded resource name (which identifies the license file).
		/// </summary>
		/// <value>The license file name.</value>
		public string LicenseFileName
		{
			get
			{
				return licenseFileName;
			}
		}

		/// <summary>
		/// Gets the embedded resource name (which identifies the public key file).
		/// </summary>
		/// <value>The public key file name.</value>
		public string PublicKeyFileName
		{
			get
			{
				return publicKeyFileName;
			}
		}

		/// <summary>
		/// Gets a flag indicating whether the license will be always loaded from <see cref="LicenseFileName"/>.
		/// </summary>
		/// <value>
		/// <c>false</c> if the public key will be first tried from the running directory and <c>true</c> if the embedded public key will always be used.
		/// </value>
		public bool UseEmbedded
		{
			get
			{
				return useEmbedded;
			}
		}

		/// <summary>
        /// Gets the XML text of an encrypted public key.
		/// </summary>
		/// <param name="type">The type.</param>
		/// <returns>The XML text of an encrypted public key.</returns>
		public string GetProductLicenseSignedKeyXmlString(Type type)
		{
			// This reads from the assembly that declares the type. Unlike the Assembly overload,
			// it has no fallback name.
			return this.GetResourceStreamAsXmlString(type.Assembly, this.publicKeyFileName);
		}

        /// <summary>
        /// Gets the XML text of an encrypted public key.
        /// </summary>
        /// <param name="assembly">The assembly.</param>
        /// <returns>The XML text of an encrypted public key.</returns>
        public string GetProductLicenseSignedKeyXmlString(Assembly assembly)
        {
            // The fallback name comes from the assembly's file name: a location ending in
            // "Product.dll" looks up a resource ending in "Product.plsk".
            if (String.IsNullOrEmpty(this.publicKeyFileName))
                return this.GetResourceStreamAsXmlString(assembly, Path.GetFileNameWithoutExtension(assembly.Location) + ".plsk");

            return this.GetResourceStreamAsXmlString(assembly, this.publicKeyFileName);
        }

		/// <summary>
        /// Gets the XML text of the license.
		/// </summary>
		/// <param name="type">The type.</param>
		/// <returns>The XML text of the license.</returns>
		public string GetProductLicenseXmlString(Type type)
		{
			// This reads from the assembly that declares the type, with no fallback name.
			return this.GetResourceStreamAsXmlString(type.Assembly, this.licenseFileName);
		}

		/// <summary>
		/// Gets the XML text of the license.
		/// </summary>
		/// <param name="assembly">The assembly.</param>
		/// <returns>The XML text of the license.</returns>
        public string GetProductLicenseXmlString(Assembly assembly)
        {
            // The fallback works the same way as for the key, so "Product.dll" looks up a resource
            // ending in "Product.lic".
            if (String.IsNullOrEmpty(this.licenseFileName))
                return this.GetResourceStreamAsXmlString(assembly, Path.GetFileNameWithoutExtension(assembly.Location) + ".lic");

            return GetResourceStreamAsXmlString(assembly, licenseFileName);
        }

        private string GetResourceStreamAsXmlString(Assembly assembly, string resourceName)
        {
            string resourceFullName = null;
            string[] resourceNames = assembly.GetManifestResourceNames();
            foreach (string resPath in resourceNames)
            {
                // Manifest resource names carry the default namespace and folder path, so a bare
                // file name is matched as an ordinal, case-insensitive suffix. The first match in
                // manifest order wins: "app.lic" matches both "Keys.app.lic" and "Keys.myapp.lic",
                // and whichever is listed first is read.
                if (StringUtil.EndsWithOrdinalIgnoreCase(resPath, resourceName))
                {
                    resourceFullName = resPath;
                    break;
                }
            }

            // When no resource matches, the result is null rather than an exception, so every
            // getter in this class can return null.
            if (StringUtil.IsNullOrEmpty(resourceFullName))
            {
                return null;
            }

            using (Stream licstream = assembly.GetManifestResourceStream(resourceFullName))
            {
                // The text is decoded as UTF-8 unless a byte order mark says otherwise. Disposing
                // the reader also closes the resource stream.
                using (StreamReader reader = new StreamReader(licstream, Encoding.UTF8))
                {
                    return reader.ReadToEnd();
                }
            }
        }
	}
}
