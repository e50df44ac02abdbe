/*
 * Exercises the licensing library: activation request packages are serialized to XML and read
 * back, license documents are loaded and validated against their signature and constraints, and
 * the component license provider and the activation server proxy are called as a host would call
 * them. Most tests start from one minimal license document and splice extra constraint elements
 * into it by string replacement before loading. Signature tests sign the library's own digest of
 * the document with a throwaway RSA key, then validate through a manager that holds the matching
 * public key, a different one, or none.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Security.Cryptography;
using System.Xml.Linq;
using System.Xml.Serialization;
using SelleZo.Licensing;
using SelleZo.Licensing.Activation;
using SelleZo.Licensing.Constraints;
using Xunit;

namespace SelleZo.Tests
{
    public class LicensingTests
    {
        /// <summary>
        /// Namespace of every element the serializer writes; used to walk the parsed output.
        /// </summary>
        static readonly XNamespace Ns = "http://schemas.sellezo.com/products/licensing/2007/20";

        /// <summary>
        /// Unsigned base license; tests insert constraints right after the opening constraints tag,
        /// and the altered-content test relies on the users value appearing exactly once.
        /// </summary>
        const string LicenseXml =
            "<license xmlns='http://schemas.sellezo.com/products/licensing/2007/20'>"
            + "<product><name>Studio</name><guid>6f9619ff-8b86-d011-b42d-00c04fc964ff</guid></product>"
            + "<issuedTo>ACME</issuedTo>"
            + "<serialNumber>1b4e28ba-2fa1-11d2-883f-0016d3cca427</serialNumber>"
            + "<constraints><productValues><users>10</users><developers>2</developers></productValues></constraints>"
            + "</license>";

        /// <summary>
        /// Builds the validation manager the checks run against; all managers get an empty product
        /// id and this assembly and type as the licensed component.
        /// </summary>
        static LicenseValidationManager Manager(SignedLicenseKey key)
        {
            var context = new System.ComponentModel.LicenseContext();
            // A null key gives a plain manager with no key, which cannot verify a signature;
            // otherwise the subclass carrying the public key is used.
            return key == null
                ? new LicenseValidationManager(context, Guid.Empty, typeof(LicensingTests).Assembly, typeof(LicensingTests), null, true)
                : new UseLicenseValidationManager(key, context, Guid.Empty, typeof(LicensingTests).Assembly, typeof(LicensingTests), null, true);
        }

        static SignedLicense Load(string xml)
        {
            // Loading parses the constraints too, so an unknown constraint element already throws
            // here.
            var license = new SignedLicense();
            license.LoadXml(xml);
            return license;
        }

        /// <summary>Signs the license's digest with a key made for the test only and adds the signature element.</summary>
        static string SignWith(RSA rsa, string xml)
        {
            // GetDigest is non-public, so reflection fetches the same digest the library computes;
            // it is taken from the unsigned document, before any signature element exists.
            var digest = (byte[])typeof(SelleZo.Licensing.License).GetMethod("GetDigest", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(Load(xml), null);
            // SignData hashes the digest bytes again with SHA-1 and pads with PKCS#1 v1.5.
            var value = rsa.SignData(digest, HashAlgorithmName.SHA1, RSASignaturePadding.Pkcs1);
            // The signature element is appended as the last child of the root, after the
            // constraints.
            return xml.Replace("</license>", "<signature><value encoding='base64Binary'>" + Convert.ToBase64String(value) + "</value></signature></license>");
        }

        [Fact]
        public void ActivationRequestPackageForChosenProductsCarriesEachProductAndTheMachineHash()
        {
            Guid[] products = { new Guid("6f9619ff-8b86-d011-b42d-00c04fc964ff"), new Guid("1b4e28ba-2fa1-11d2-883f-0016d3cca427") };
            // The hash comes from the running machine, so the test holds wherever it runs.
            byte[] hash = MachineConstraint.GetHardwareHash();
            // One request per product, all sharing locale id 1033, the machine hash and the
            // product key.
            var package = new LicenseRequestPackage
            {
                ActivationRequests = products.Select(p => new ActivationRequest { Lcid = 1033, MachineHash = hash, ProductGuid = p, ProductKey = "KEY-1" }).ToArray()
            };

            var writer = new StringWriter();
            new XmlSerializer(typeof(LicenseRequestPackage)).Serialize(writer, package);
            // Parsing the output checks element names and nesting, not only a round trip.
            var root = XDocument.Parse(writer.ToString()).Root;

            Assert.Equal(Ns + "licenseRequestPackage", root.Name);
            var requests = root.Element(Ns + "activationRequests").Elements(Ns + "activationRequest").ToList();
            // Product ids appear in the same order as in the array.
            Assert.Equal(products, requests.Select(r => new Guid(r.Element(Ns + "productGuid").Value)));
            Assert.All(requests, r => Assert.Equal(Convert.ToBase64String(hash), r.Element(Ns + "machineHash").Value));
            Assert.Equal("1033", requests[0].Element(Ns + "lcid").Value);
            // The hardware hash is 64 bytes and the same on a second call.
            Assert.Equal(64, hash.Length);
            Assert.Equal(hash, MachineConstraint.GetHardwareHash());
            // Deactivation requests were never set, so no element is written for them.
            Assert.Null(root.Element(Ns + "deactivationRequests"));
        }

        [Fact]
        public void ReactivationAndDeactivationRequestsRoundTripThroughThePackage()
        {
            Guid serial = Guid.NewGuid();
            var package = new LicenseRequestPackage
            {
                ReactivationRequests = new[] { new ReactivationRequest { SerialNumber = serial, MachineHash = new byte[] { 1, 2, 3 } } },
                DeactivationRequests = new[] { new DeactivationRequest { SerialNumber = serial, Lcid = 1031 } }
            };
            var serializer = new XmlSerializer(typeof(LicenseRequestPackage));
            var writer = new StringWriter();
            serializer.Serialize(writer, package);

            var root = XDocument.Parse(writer.ToString()).Root;
            // Each reactivation request is written as an element with the same name as its
            // wrapper.
            Assert.NotNull(root.Element(Ns + "reactivationRequests").Element(Ns + "reactivationRequests"));
            var read = (LicenseRequestPackage)serializer.Deserialize(new StringReader(writer.ToString()));
            Assert.Equal(serial, read.ReactivationRequests.Single().SerialNumber);
            Assert.Equal(new byte[] { 1, 2, 3 }, read.ReactivationRequests[0].MachineHash);
            Assert.Equal(serial, read.DeactivationRequests.Single().SerialNumber);
            Assert.Equal(1031, read.DeactivationRequests[0].Lcid);
            // Activation requests were never set, so they read back as null rather than an empty
            // array.
            Assert.Null(read.ActivationRequests);
        }

        [Fact]
        public void UnsignedLicenseFileIsRefused()
        {
            // A unique temp name keeps runs apart; the file is read and deleted before any
            // assertion can fail.
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".lic");
            File.WriteAllText(path, LicenseXml);
            var license = Load(File.ReadAllText(path));
            File.Delete(path);

            Assert.Equal("ACME", license.IssuedTo);
            // Constraint values come back as text, so the users limit is the string 10.
            Assert.Equal("10", ((ProductValuesConstraint)license.GetConstraintByType(typeof(ProductValuesConstraint)))["users"]);
            var ex = Assert.Throws<LicenseException>(() => license.Validate(Manager(null)));
            // StartsWith leaves room for further detail after the fixed text.
            Assert.StartsWith("License signature missing.", ex.Message);
        }

        [Fact]
        public void SignedLicenseWhoseContentWasAlteredIsRefused()
        {
            using (var rsa = RSA.Create())
            {
                // Signing first and editing afterwards leaves a signature that no longer matches
                // the raised users count.
                string altered = SignWith(rsa, LicenseXml).Replace("<users>10</users>", "<users>1000</users>");
                var license = Load(altered);

                // ToXmlString(false) exports only the public part of the key, which is what
                // verification uses.
                var ex = Assert.Throws<LicenseException>(() => license.Validate(Manager(new SignedLicenseKey(rsa.ToXmlString(false)))));
                Assert.Equal("License signature is invalid.", ex.Message);
            }
        }

        [Fact]
        public void LicenseSignedByAnotherKeyIsRefused()
        {
            using (var signer = RSA.Create())
            using (var other = RSA.Create())
            {
                var license = Load(SignWith(signer, LicenseXml));

                // A wrong key yields the same message as altered content.
                var ex = Assert.Throws<LicenseException>(() => license.Validate(Manager(new SignedLicenseKey(other.ToXmlString(false)))));
                Assert.Equal("License signature is invalid.", ex.Message);
                // Without a key (a plain validation manager) a signature cannot be verified at all.
                Assert.Throws<LicenseException>(() => Load(SignWith(signer, LicenseXml)).Validate(Manager(null)));
            }
        }

        /// <summary>
        /// The class names the library's provider but belongs to no licensed product, so neither a
        /// license nor a key can be found for it.
        /// </summary>
        [System.ComponentModel.LicenseProvider(typeof(SelleZo.Licensing.LicenseProvider))]
        class ComponentOfNoProduct
        {
        }

        [Fact]
        public void ComponentWhoseProductHasNoLicenseOrKeyIsRefused()
        {
            // LicenseManager asks the provider named in the attribute and throws when no license
            // comes back; the message names the type.
            var ex = Assert.Throws<LicenseException>(() => System.ComponentModel.LicenseManager.Validate(typeof(ComponentOfNoProduct)));
            Assert.Contains(typeof(ComponentOfNoProduct).FullName, ex.Message);

            var provider = new SelleZo.Licensing.LicenseProvider();
            var context = new System.ComponentModel.LicenseContext();
            // With allowExceptions false the provider answers null, even for a null type; with
            // true, a null type is an ArgumentException.
            Assert.Null(provider.GetLicense(context, typeof(ComponentOfNoProduct), null, false));
            Assert.Null(provider.GetLicense(context, null, null, false));
            Assert.Throws<ArgumentException>(() => provider.GetLicense(context, null, null, true));
        }

        [Fact]
        public void UnknownConstraintFailsTheLoad()
        {
            // The load itself throws, naming the unknown element in quotes.
            var ex = Assert.Throws<LicenseException>(() => Load(LicenseXml.Replace("<productValues>", "<unlimited/><productValues>")));
            Assert.Contains("'unlimited'", ex.Message);
        }

        [Fact]
        public void OrConstraintFailsOnlyWhenEveryChildFails()
        {
            // One date long past and one far ahead, so one child of the or always fails and the
            // other always passes.
            string past = "<expiration>2001-01-01T00:00:00</expiration>", future = "<expiration>2999-01-01T00:00:00</expiration>";
            Func<string, LicenseValidationManager> validate = children =>
            {
                // The or element goes first inside constraints and is then found by its constraint
                // type.
                var license = Load(LicenseXml.Replace("<constraints>", "<constraints><or>" + children + "</or>"));
                var manager = Manager(null);
                license.GetConstraintByType(typeof(OrConstraint)).Validate(manager);
                return manager;
            };

            // Validate records failures in the manager's Errors instead of throwing; one passing
            // child leaves no error.
            Assert.Empty(validate(past + future).Errors);
            var errors = validate(past + past).Errors;
            // Two failing children still yield a single error, the expiry text.
            Assert.Equal("License expired.", Assert.Single(errors).ErrorText);
        }

        [Fact]
        public void LicenseAwaitingActivationOrDeactivatedIsRefusedByItsConstraint()
        {
            // State 0 with 30 days marks a license awaiting activation; the error text quotes the
            // days.
            var pending = Load(LicenseXml.Replace("<constraints>", "<constraints><activation><state>0</state><days>30</days></activation>"));
            Assert.True(pending.IsActivationRequired);
            var manager = Manager(null);
            pending.GetConstraintByType(typeof(ActivationConstraint)).Validate(manager);
            Assert.Contains("'30'", Assert.Single(manager.Errors).ErrorText);

            // State 2 is a deactivated license, refused with its own fixed text.
            var deactivated = Load(LicenseXml.Replace("<constraints>", "<constraints><activation><state>2</state></activation>"));
            manager = Manager(null);
            deactivated.GetConstraintByType(typeof(ActivationConstraint)).Validate(manager);
            Assert.Equal("Unable to use deactivated license.", Assert.Single(manager.Errors).ErrorText);
        }

        [Fact]
        public void MachineConstraintRefusesAnotherMachinesHash()
        {
            string thisMachine = Convert.ToBase64String(MachineConstraint.GetHardwareHash());
            string otherMachine = Convert.ToBase64String(new byte[64]);
            Func<string, LicenseValidationManager> validate = hash =>
            {
                // The hash goes into the machine constraint as base64, the same encoding the
                // signature value uses.
                var license = Load(LicenseXml.Replace("<constraints>", "<constraints><machine><value encoding='base64Binary'>" + hash + "</value></machine>"));
                var manager = Manager(null);
                license.GetConstraintByType(typeof(MachineConstraint)).Validate(manager);
                return manager;
            };

            Assert.Empty(validate(thisMachine).Errors);
            // A hash of the right length that is not this machine's produces exactly one error.
            Assert.Equal("Machine where the application is running is not authorized to use the license.", Assert.Single(validate(otherMachine).Errors).ErrorText);
        }

        [Fact]
        public void ActivationServerProxyFailsWhenNoServerAnswers()
        {
            // Called through reflection: the test project does not reference System.Web.Services, the proxy's base.
            object proxy = Activator.CreateInstance(typeof(ActivationServerProxy), "http://127.0.0.1:9/activation.asmx");
            var call = typeof(ActivationServerProxy).GetMethod("ActivateLicense");

            // No server answers at that loopback address and port, so the proxy raises a
            // WebException, which the reflective call wraps in TargetInvocationException.
            var ex = Assert.Throws<TargetInvocationException>(() => call.Invoke(proxy, new object[] { new ActivationRequest { ProductGuid = Guid.NewGuid() } }));
            Assert.IsType<WebException>(ex.InnerException);
        }
    }
}
