/*
 * Resolves which licensed product a component type belongs to, then loads, validates and hands out
 * that product's signed license, and separately installs or uninstalls licenses for an application
 * folder. GetLicense finds the product through GetLicensedProduct and picks a license from the
 * static licenseCache, from LicenseStore at the application location, or from an XML resource in
 * the product assembly. It then checks the license against the product's signed key and, if a
 * component Guid is set, against the license's component grants. InstallLicense and
 * UninstallLicense scan assemblies, contact the activation server through ActivationServerProxy,
 * and record the outcome in LicenseStore. Failures there go to an optional ILogger instead of
 * being thrown.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Reflection;
using SelleZo.Licensing;
using SelleZo.Licensing.Activation;
using SelleZo.Licensing.Constraints;
using SelleZo.Licensing.Utils;
using System.Web;
using System.Web.UI.Design;

namespace SelleZo.Licensing {
    /// <summary>
    /// A helper class that provides design-time and runtime licensing for components and controls.
    /// </summary>
    public sealed class LicenseProvider : System.ComponentModel.LicenseProvider {
        #region LicenseProvider Members

        /// <summary>
        /// Gets a validated license for an instance or type of a licensed component.
        /// </summary>
        /// <param name="context">A <see cref="T:System.ComponentModel.LicenseContext"/> that specifies where you can use the licensed object.</param>
        /// <param name="type">A <see cref="T:System.Type"/> that represents the component requesting the license</param>
        /// <param name="instance">An instance of an object. This object must derive from or be an instance of the type described by the first parameter. If this object is not null, its properties can be consulted in deciding whether to grant the license.</param>
        /// <param name="allowExceptions">true if a LicenseException should be thrown when the component cannot be granted a license; otherwise, false.</param>
        /// <returns>An instance of a <see cref="T:System.ComponentModel.License"/>, or null when no license can be granted and <paramref name="allowExceptions"/> is false.</returns>
        /// <exception cref="T:System.ComponentModel.LicenseException">
        /// <para>The component cannot be granted a license and <paramref name="allowExceptions"/> is true.</para>
        /// </exception>
        /// <exception cref="T:System.ArgumentException">
        /// <para><paramref name="type"/> is null and <paramref name="allowExceptions"/> is true.</para>
        /// </exception>
        public override System.ComponentModel.License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) {
            // A null type is rejected before any lookup. With allowExceptions the failure is
            // raised through ThrowUtil; otherwise null is returned.
            if (null == type) {
                if (allowExceptions)
                    ThrowUtil.ThrowArgumentException("type");
                else
                    return null;
            }

            // The location is only used below to look up a stored license. At design time it is
            // null when the host offers no IWebApplication service.
            string appLocation = LicenseProvider.GetApplicationLocation(context);
            LicensedComponentAttribute componentAttr;
            Assembly productAssembly;
            // Besides the product attribute, the out parameters give the component attribute,
            // which may stay null, and the assembly that carries the product attribute. That
            // assembly supplies both the embedded license XML and the public key later on.
            LicensedProductAttribute attr = LicenseProvider.GetLicensedProduct(context, type, out componentAttr, out productAssembly);
            if (null == attr) {

                if (allowExceptions)
                    ThrowUtil.ThrowLicenseException(ResourceStrings.ExLicenseResolveLicensedProductAttributeFailed, type.FullName);
                else
                    return null;
            }

            Guid productGuid;
            // The parsed Guid is the cache key and the store lookup key, and it is passed to the
            // validation manager, so an unparsable attribute value stops everything that follows.
            if (!GuidUtil.TryParse(attr.Guid, out productGuid)) {
                if (allowExceptions)
                    ThrowUtil.ThrowLicenseException(ResourceStrings.ExLicenseProductGuidInvalidFormat, attr.Guid);
                else
                    return null;
            }

            // The Hashtable indexer yields null for a missing key, so a miss falls into loading. A
            // license found in the cache skips loading but is still validated and
            // component-checked below on every call.
            SignedLicense license = licenseCache[productGuid] as SignedLicense;
            if (null == license) {
                // The store is consulted only when UseEmbedded is false. It is searched by
                // application location, LicenseFileName and product Guid, and a load exception is
                // rewrapped with the file name.
                if (!attr.UseEmbedded) {
                    try {
                        license = LicenseStore.GetLicense(appLocation, attr.LicenseFileName, productGuid);
                    } catch (Exception e) {
                        if (allowExceptions)
                            ThrowUtil.ThrowLicenseException(ResourceStrings.ExLicenseFailedToLoadLicense, attr.LicenseFileName, e);
                        else
                            return null;
                    }
                }

                // The embedded path parses the XML resource from productAssembly. An empty or null
                // string leaves license null, which the final null check reports.
                if ((null == license) && (attr.UseEmbedded)) {
                    try {
                        string text = attr.GetProductLicenseXmlString(productAssembly);
                        if (!StringUtil.IsNullOrEmpty(text)) {
                            license = new SignedLicense();
                            license.LoadXml(text);
                        }
                    } catch (Exception e) {
                        if (allowExceptions)
                            ThrowUtil.ThrowLicenseException(ResourceStrings.ExLicenseFailedToLoadLicenseFromEmbeddedResource, e, attr.LicenseFileName, productAssembly.FullName);
                        else
                            return null;
                    }

                    // An embedded license that needs activation is refused: InstallLicense skips
                    // UseEmbedded products, so an activated copy of such a license is never
                    // produced.
                    if ((null != license) && (license.IsActivationRequired)) {
                        if (allowExceptions)
                            ThrowUtil.ThrowLicenseException(ResourceStrings.ExLicenseUnableToUseEmbeddedLicense);
                        else
                            return null;
                    }
                }

                // Reached when the store returned null with UseEmbedded false, or when the
                // embedded resource was empty. With UseEmbedded true the store is never tried.
                if (null == license) {
                    if (allowExceptions)
                        ThrowUtil.ThrowLicenseException(ResourceStrings.ExLicenseFailedToLoadLicense, attr.LicenseFileName);
                    else
                        return null;
                }
            }

            // The key XML used to verify the signature comes from the product assembly. An empty
            // result is reported together with PublicKeyFileName so the missing resource can be
            // identified.
            string evalKey = attr.GetProductLicenseSignedKeyXmlString(productAssembly);
            if (StringUtil.IsNullOrEmpty(evalKey)) {
                if (allowExceptions)
                    ThrowUtil.ThrowLicenseException(ResourceStrings.ExLicensePublicKeyNotFound, productAssembly.FullName, attr.PublicKeyFileName);
                else
                    return null;
            }

            // The key is disposed when the using block ends, whether validation passes, throws or
            // returns null. The manager bundles the key, context, product Guid, assembly, type,
            // instance and allowExceptions for the license's Validate call.
            using (SignedLicenseKey key = new SignedLicenseKey(evalKey)) {
                LicenseValidationManager validator = new UseLicenseValidationManager(key, context, productGuid, productAssembly, type, instance, allowExceptions);
                try {
                    // A LicenseException from validation is re-raised unchanged. Any other
                    // exception falls to the next handler.
                    license.Validate(validator);
                } catch (LicenseException lcense) {
                    if (allowExceptions)
                        ThrowUtil.ThrowException(lcense);
                    else
                        return null;
                } catch (Exception e) {
                    if (allowExceptions) {
                        // For an unexpected exception, the first error the validator recorded is
                        // preferred, so the caller sees the specific constraint failure. Only with
                        // no recorded errors is the generic message raised with the exception as
                        // inner.
                        if (validator.Errors.Count > 0)
                            ThrowUtil.ThrowLicenseValidationException(validator.Errors[0]);
                        ThrowUtil.ThrowLicenseException(ResourceStrings.ExLicenseValidationUnhandledExceptionOccurred, e, attr.LicenseFileName);
                    }
                    return null;
                }
            }

            // The component check runs only when a component attribute was resolved and carries a
            // non-empty Guid. Otherwise a valid product license alone is enough.
            if (null != componentAttr) {
                string componentGuidString = componentAttr.Guid;
                if (!StringUtil.IsNullOrEmpty(componentGuidString)) {
                    Guid componentGuid;
                    if (!GuidUtil.TryParse(componentGuidString, out componentGuid)) {
                        if (allowExceptions)
                            ThrowUtil.ThrowLicenseException(ResourceStrings.ExLicenseComponentGuidInvalidFormat, componentGuidString);
                        else
                            return null;
                    }

                    ComponentCollection components = license.Components;
                    // A license with no Components collection counts as granting nothing. So a
                    // component Guid combined with a null collection is always refused.
                    if ((null == components) || (!components.IsGranted(componentGuid))) {
                        if (allowExceptions)
                            ThrowUtil.ThrowLicenseException(ResourceStrings.ExLicenseComponentIsNotGrantedForProduct, componentGuid, productGuid);
                        else
                            return null;
                    }
                }
            }

            // Reached only after product resolution, loading, signature validation and the
            // optional component grant all passed.
            return license;
        }

        #endregion LicenseProvider Members

        #region InstallLicense

        /// <summary>
        ///   Method validates the product on the runtime and install the license to the storage. 
        /// </summary>
        public static void InstallLicense(LicenseContext context, string productKey, string appLocation) {
            // scan for assemblies within the application directory and its subdirectories
            ArrayList list = new ArrayList();
            // Every .exe and .dll under appLocation, including subfolders, that loads successfully
            // is added. Files that fail to load are silently left out.
            ScanAsemblies(appLocation, list);

            foreach (Assembly assembly in list) {
                // Most failures inside are logged, but an unparsable product Guid or unreadable
                // base license throws out of this loop, and later assemblies are then not
                // processed.
                InstallLicense(context, productKey, appLocation, assembly);
            }
        }

        /// <summary>
        ///   Method validates the product on the runtime and install the license to the storage. 
        /// </summary>
        public static void InstallLicense(LicenseContext context, string productKey, string appLocation, Assembly assembly) {
            // The logger is optional; when the context provides no ILogger it is null, and every
            // logging call below is guarded.
            ILogger logger = context.GetService(typeof(ILogger)) as ILogger;

            // get the attributes of the product type from the assembly
            object[] attrs = assembly.GetCustomAttributes(typeof(LicensedProductAttribute), false);
            // Only attributes declared directly on the assembly are read. Embedded products are
            // skipped because their licenses are never stored.
            foreach (LicensedProductAttribute attr in attrs) {
                if (attr.UseEmbedded) {
                    continue;
                }

                // get the base license, which is included in the resource
                string baseLicenseText = attr.GetProductLicenseXmlString(assembly);
                SignedLicense license = new SignedLicense();
                // Loading the base license from the resource is not inside a try, so a failure
                // here propagates to the caller.
                license.LoadXml(baseLicenseText);

                // only licenses with an activation constraint are installed
                SelleZo.Licensing.Constraints.ActivationConstraint activation = license.GetConstraintByType(typeof(SelleZo.Licensing.Constraints.ActivationConstraint)) as SelleZo.Licensing.Constraints.ActivationConstraint;
                // Licenses without an activation constraint are skipped entirely and not written
                // to the store.
                if (null == activation) {
                    continue;
                }

                Guid productGuid;
                if (!GuidUtil.TryParse(attr.Guid, out productGuid)) {
                    ThrowUtil.ThrowLicenseException(ResourceStrings.ExLicenseProductGuidInvalidFormat, attr.Guid);
                }

                // A base license already in the Activated state skips the server and goes straight
                // to storage.
                if (activation.ActivationState != ActivationState.Activated) {
                    // activate against the remote license server
                    ActivationRequest activationRequest = null;
                    try {
                        // The request carries the hardware hash, current culture LCID, product
                        // Guid and the caller's product key. If building it throws, the error is
                        // logged and activationRequest stays null, so no server call is made and
                        // the unactivated base license is still stored below.
                        byte[] hash = MachineConstraint.GetHardwareHash();
                        activationRequest = new ActivationRequest();
                        activationRequest.Lcid = CultureInfo.CurrentCulture.LCID;
                        activationRequest.MachineHash = hash;
                        activationRequest.ProductGuid = productGuid;
                        activationRequest.ProductKey = productKey;
                    } catch (Exception e) {
                        if (logger != null) {
                            logger.LogException(e);
                        }
                    }

                    if (null != activationRequest) {
                        try {
                            // A non-empty OnlineUrl on the constraint overrides the proxy's
                            // default address. A failed response is turned into an exception so
                            // the same catch logs it, and license stays the base license.
                            using (ActivationServerProxy server = new ActivationServerProxy()) {
                                if (!StringUtil.IsNullOrEmpty(activation.OnlineUrl)) {
                                    server.Url = activation.OnlineUrl;
                                }

                                ActivationResponse activationResponse = server.ActivateLicense(activationRequest);

                                if (!activationResponse.Succeeded) {
                                    ThrowUtil.ThrowLicenseException(activationResponse.Message);
                                }

                                // On success, the server's signed XML replaces the base license,
                                // and that is what gets stored.
                                SignedLicense activatedLicense = new SignedLicense();
                                activatedLicense.LoadXml(activationResponse.SignedLicense);
                                license = activatedLicense;
                            }
                        } catch (Exception e) {
                            if (logger != null) {
                                logger.LogException(e);
                            }
                        }

                        // REG: LicenseServer request stored only when activation failed. 
                        if (license.ActivationState != ActivationState.Activated) {
                            // Example: the server is unreachable, the catch logs the error, and
                            // license is still the base license whose state is not Activated, so
                            // the request is saved for this application location. It is also saved
                            // when the server returns a license that is not Activated.
                            LicenseStore.SaveServerRequest(appLocation, license, activationRequest);
                        }
                    }
                }

                try {
                    // FileName is set only while read-only is lifted, then read-only is restored
                    // before storing. The name matches the LicenseFileName that GetLicense passes
                    // to LicenseStore.GetLicense.
                    license.SetReadOnlyInternal(false);
                    license.FileName = attr.LicenseFileName;
                    license.SetReadOnlyInternal(true);
                    // Store failures are only logged, so the install completes silently without a
                    // stored license.
                    LicenseStore.AddLicense(appLocation, license);
                } catch (Exception e) {
                    if (logger != null) {
                        logger.LogException(e);
                    }
                }
            }
        }

        #endregion InstallLicense

        #region UninstallLicense

        /// <summary>
        ///  Uninstalls all licenses related to the application bounded to the <paramref name="appLocation"/>.
        /// </summary>
        public static void UninstallLicense(LicenseContext context, string appLocation) {
            // Each license the store reports for this location is handled by the per-license
            // overload, which deactivates it if needed and then deletes it.
            ICollection licenses = LicenseStore.GetLicenses(appLocation);
            foreach (SignedLicense license in licenses) {
                LicenseProvider.UninstallLicense(context, appLocation, license);
            }
        }

        /// <summary>
        ///  Uninstalls given license related to the application bounded to the <paramref name="appLocation"/>.
        /// </summary>
        public static void UninstallLicense(LicenseContext context, string appLocation, SignedLicense license) {
            ILogger logger = context.GetService(typeof(ILogger)) as ILogger;

            // Only licenses with an activation constraint in the Activated state contact the
            // server; all others go straight to deletion.
            SelleZo.Licensing.Constraints.ActivationConstraint activation = license.GetConstraintByType(typeof(SelleZo.Licensing.Constraints.ActivationConstraint)) as SelleZo.Licensing.Constraints.ActivationConstraint;
            if (null != activation) {
                if (activation.ActivationState == ActivationState.Activated) {
                    DeactivationRequest deactivationRequest = null;
                    try {
                        byte[] hash = MachineConstraint.GetHardwareHash();
                        // The request carries the license serial number and current culture LCID.
                        // A failure while building it is logged and skips the server call.
                        deactivationRequest = new DeactivationRequest();
                        deactivationRequest.SerialNumber = license.SerialNumber;
                        deactivationRequest.Lcid = CultureInfo.CurrentCulture.LCID;
                    } catch (Exception e) {
                        if (logger != null) {
                            logger.LogException(e);
                        }
                    }

                    if (null != deactivationRequest) {
                        DeactivationResponse deactivationResponse = null;
                        try {
                            using (ActivationServerProxy server = new ActivationServerProxy()) {
                                if (!StringUtil.IsNullOrEmpty(activation.OnlineUrl)) {
                                    server.Url = activation.OnlineUrl;
                                }

                                // A response reporting failure is turned into an exception so the
                                // catch below logs it, while deactivationResponse keeps the failed
                                // response for the check that follows.
                                deactivationResponse = server.DeactivateLicense(deactivationRequest);

                                if (!deactivationResponse.Succeeded) {
                                    ThrowUtil.ThrowLicenseException(deactivationResponse.Message);
                                }
                            }
                        } catch (Exception e) {
                            if (logger != null) {
                                logger.LogException(e);
                            }
                        }

                        // REG: LicenseServer request stored only when deactivation failed. 
                        if (null == deactivationResponse || (null != deactivationResponse && !deactivationResponse.Succeeded)) {
                            // Covers both a call that threw before any response arrived (response
                            // null) and a response that reported failure. For example, if the
                            // proxy constructor throws, the response stays null and the request is
                            // saved.
                            LicenseStore.SaveServerRequest(appLocation, license, deactivationRequest);
                        }
                    }
                }
            }

            try {
                // Deletion runs whatever the deactivation outcome, so the local license is removed
                // even when the server step failed. Delete errors are only logged.
                LicenseStore.DeleteLicense(appLocation, license);
            } catch (Exception e) {
                if (logger != null) {
                    logger.LogException(e);
                }
            }
        }

        #endregion UninstallLicense

        #region Application Details

        /// <summary>
        /// Returns location of the application executed within given <see cref="LicenseContext"/>.
        /// </summary>
        /// <remarks>
        /// <para>At design time the application location applies to the web application's root project item. 
        /// Otherwise, at runtime it's the base directory of the current application domain.</para>
        /// <para>
        /// The location is described in a form of a file system path, e.g. "C:\Programs\ProgramFiles\MyApplication".
        /// </para>
        /// </remarks>
        /// <param name="context">The component licensing context.</param>
        /// <returns>Returns location of the application executed within given <see cref="LicenseContext"/>.</returns>
        private static string GetApplicationLocation(LicenseContext context) {
            string appLocation = null;

            // At runtime the AppDomain base is lower-cased in invariant culture and given a
            // trailing separator, e.g. "C:\App" becomes "c:\app\". At design time the web
            // project's root physical path is returned unchanged, or null without an
            // IWebApplication service.
            if (context.UsageMode == LicenseUsageMode.Runtime) {
                appLocation = AppDomain.CurrentDomain.SetupInformation.ApplicationBase.ToLower(CultureInfo.InvariantCulture);
                if (appLocation[appLocation.Length - 1] != System.IO.Path.DirectorySeparatorChar) {
                    appLocation = appLocation + System.IO.Path.DirectorySeparatorChar;
                }
            } else {
                // GetService returns null when the service is absent, and casting null succeeds,
                // so the null check below handles the missing-service case.
                IWebApplication webAppService_ = (IWebApplication)context.GetService(typeof(IWebApplication));

                if (webAppService_ != null) {
                    appLocation = webAppService_.RootProjectItem.PhysicalPath;
                }
            }
            return appLocation;
        }

        /// <summary>
        /// Gets the licensed product by componentType
        /// </summary>
        /// <param name="context">License context</param>
        /// <param name="componentType">Component type</param>
        /// <param name="licensedComponentAttr">Output: LicensedComponentAttribute</param>
        /// <param name="productAssembly">Output: the assembly containig LicensedProductAttribute</param>
        /// <returns>LicensedProductAttribute</returns>
        public static LicensedProductAttribute GetLicensedProduct(LicenseContext context, Type componentType, out LicensedComponentAttribute licensedComponentAttr, out Assembly productAssembly) {
            licensedComponentAttr = null;
            productAssembly = null;
            LicensedProductAttribute productAttr = null;
            // Read with inherit true, so component attributes declared on base classes count too.
            object[] licensedComponentAttrs = componentType.GetCustomAttributes(typeof(LicensedComponentAttribute), true);
            // Fast path: with no component attribute, or exactly one whose ProductGuid is empty,
            // the product attribute is taken from the type's own assembly. In the second case the
            // component attribute is reported only when a product attribute was found.
            if (0 == licensedComponentAttrs.Length) {
                productAttr = System.Attribute.GetCustomAttribute(componentType.Assembly, typeof(LicensedProductAttribute)) as LicensedProductAttribute;
            } else if (1 == licensedComponentAttrs.Length) {
                LicensedComponentAttribute licensedComponent = (LicensedComponentAttribute)licensedComponentAttrs[0];
                if (StringUtil.IsNullOrEmpty(licensedComponent.ProductGuid)) {
                    productAttr = System.Attribute.GetCustomAttribute(componentType.Assembly, typeof(LicensedProductAttribute)) as LicensedProductAttribute;
                    if (null != productAttr) {
                        licensedComponentAttr = licensedComponent;
                    }
                }
            }

            // On the fast path the product assembly is always the component type's own assembly.
            if (null != productAttr) {
                productAssembly = componentType.Assembly;
                return productAttr;
            }

            Assembly[] assemblies = null;

            // At runtime the search covers assemblies already loaded in the current AppDomain. At
            // design time it loads every .exe and .dll under the web project root, and without
            // IWebApplication the result is null.
            if (context.UsageMode == LicenseUsageMode.Runtime) {
                assemblies = System.AppDomain.CurrentDomain.GetAssemblies();
            } else {
                ArrayList list = new ArrayList();
                IWebApplication webAppService_ = (IWebApplication)context.GetService(typeof(IWebApplication));

                if (webAppService_ != null) {
                    ScanAsemblies(webAppService_.RootProjectItem.PhysicalPath, list);
                    assemblies = (Assembly[])list.ToArray(typeof(Assembly));
                }
            }

            if (assemblies == null) {
                return null;
            }

            // For each component attribute that names a ProductGuid, the first assembly whose
            // product attribute has an equal Guid wins, compared ordinally ignoring case. So
            // attribute order, then assembly order, decides among several matches.
            foreach (LicensedComponentAttribute licensedComponent in licensedComponentAttrs) {
                string productGuid = licensedComponent.ProductGuid;
                if (StringUtil.IsNullOrEmpty(productGuid)) {
                    continue;
                }

                foreach (Assembly assembly in assemblies) {
                    // Dynamic assemblies built with Reflection.Emit are skipped and never searched
                    // for product attributes.
                    if (assembly is System.Reflection.Emit.AssemblyBuilder) {
                        continue;
                    }

                    object[] licensedProducts = assembly.GetCustomAttributes(typeof(LicensedProductAttribute), false);
                    foreach (object licensedProducte in licensedProducts) {
                        productAttr = (LicensedProductAttribute)licensedProducte;
                        if (StringUtil.CompareOrdinalIgnoreCase(productGuid, productAttr.Guid) == 0) {
                            licensedComponentAttr = licensedComponent;
                            productAssembly = assembly;
                            return productAttr;
                        }
                    }
                }
            }

            // No match found; GetLicense reports this as a failure to resolve the product
            // attribute for the type.
            return null;
        }

        #endregion Application Details

        /// <summary>
        /// Walks depth-first: the .exe files, then the .dll files of a folder, then each subfolder
        /// in turn. Load failures are swallowed, but errors listing a folder are not caught and
        /// reach the caller.
        /// </summary>
        private static void ScanAsemblies(string path, ArrayList list) {
            string[] patterns = new string[] { "*.exe", "*.dll" };
            foreach (string pattern in patterns) {
                string[] filenames = Directory.GetFiles(path, pattern);
                foreach (string filename in filenames) {
                    try {
                        Assembly asm = Assembly.LoadFrom(filename);
                        list.Add(asm);
                    } catch {
                    }
                }
            }
            foreach (string directory in Directory.GetDirectories(path)) {
                ScanAsemblies(directory, list);
            }
        }

        /// <summary>
        /// Static Hashtable shared by all calls and instances, keyed by product Guid. GetLicense
        /// reads its values as SignedLicense, and a non-license value reads as a miss.
        /// </summary>
        private static Hashtable licenseCache = new Hashtable();
    }
}
