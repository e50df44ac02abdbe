/*
 * Runs the sign-in modules inside a real hosted ASP.NET application and checks them through HTTP
 * exchanges. IdentitySite copies the needed assemblies into a temporary site's bin folder, writes
 * a web.config that registers a module and its configuration section, and creates an application
 * host whose Gateway processes each request built by Send. The JWT fact serves a JSON web key set
 * from a loopback listener and validates tokens against it. The OpenID Connect fact reads the
 * sign-in redirect. The SAML facts build a response, sign and sometimes encrypt its assertion with
 * the embedded certificate, then post it to the assertion consumer, or inspect the authentication
 * request that SignIn produces. Each SAML fact writes its certificate files before building the
 * site, and deletes their folder after the site is disposed.
 */
using System;
using System.Collections.Generic;
using System.IdentityModel.Tokens.Jwt;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Claims;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Text;
using System.Threading;
using System.Web;
using System.Web.Hosting;
using System.Xml;
using Microsoft.IdentityModel.Tokens;
using SelleZo.Sequence.IdentityModel;
using SelleZo.Sequence.IdentityModel.Tokens.SigningKeys;
using Xunit;

namespace SelleZo.Tests
{
	/// <summary>
	/// A web site in a temporary folder, hosted in an ASP.NET application domain as XspLite hosts one:
	/// its web.config registers a sign-in module and its section under sequence.engine/identity.
	/// </summary>
	public sealed class IdentitySite : IDisposable
	{
		/// <summary>
		/// Physical root of the hosted application; Dispose deletes it.
		/// </summary>
		readonly string site;
		/// <summary>
		/// Object created inside the hosted application's domain; every request built by Send is
		/// processed through it.
		/// </summary>
		readonly Gateway gateway;

		public IdentitySite(string moduleType, string sectionName, string sectionType, string section)
		{
			// A GUID in the folder name gives each site its own folder, so concurrent or leftover
			// sites never collide.
			site = Path.Combine(Path.GetTempPath(), "sz-identity-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Path.Combine(site, "bin"));
			// The folder holding the test assembly; the patterns copy the host, the engine, the
			// identity model and the token libraries from it, with wildcards covering assembly
			// families.
			string binaries = Path.GetDirectoryName(typeof(IdentitySite).Assembly.Location);
			foreach (string pattern in new[] { "XspLite.exe", "SelleZo.Sequence.dll", "SelleZo.Sequence.Web.dll", "SelleZo.Sequence.IdentityModel*.dll", "ComponentSpace.SAML2.dll", "Microsoft.IdentityModel*.dll", "System.IdentityModel.Tokens.Jwt.dll", "Newtonsoft.Json.dll" })
			{
				// File.Copy doesn't overwrite, which is fine because the bin folder was just
				// created empty.
				foreach (string file in Directory.GetFiles(binaries, pattern))
					File.Copy(file, Path.Combine(site, "bin", Path.GetFileName(file)));
			}

			// The section is declared in an identity group, and the module is registered for every
			// request. Errors are shown in full, so the SAML facts can find exception messages in
			// response bodies.
			TestEngines.WriteConfiguration(Path.Combine(site, "web.config"), "<sectionGroup name=\"identity\"><section name=\"" + sectionName + "\" type=\"" + sectionType + "\" /></sectionGroup>",
				"<sequence.engine><identity>" + section + "</identity></sequence.engine>"
				+ "<system.web><authentication mode=\"None\" /><customErrors mode=\"Off\" />"
				+ "<httpModules><add name=\"SignIn\" type=\"" + moduleType + "\" /></httpModules></system.web>");

			// The new application domain loads its assemblies from the site's bin folder and reads
			// its web.config, so both must be in place before this call.
			gateway = (Gateway)ApplicationHost.CreateApplicationHost(typeof(Gateway), "/", site);
		}

		/// <summary>
		/// A null form sends no body; any other form is sent as a URL-encoded body.
		/// </summary>
		public Exchange Send(string verb, string pathAndQuery, string form)
		{
			var exchange = TestSites.Request(verb, pathAndQuery);
			if (form != null)
			{
				// ASCII is enough because callers pass forms that are already URL-encoded;
				// Content-Length is that byte count.
				exchange.RequestBody = Encoding.ASCII.GetBytes(form);
				exchange.RequestHeaders.Add(new KeyValuePair<string, string>("Content-Type", "application/x-www-form-urlencoded"));
				exchange.RequestHeaders.Add(new KeyValuePair<string, string>("Content-Length", exchange.RequestBody.Length.ToString()));
			}
			return gateway.Process(exchange);
		}

		public void Dispose()
		{
			// An IOException is swallowed, so a folder that can't be removed doesn't fail the
			// test.
			try { Directory.Delete(site, true); } catch (IOException) { }
		}
	}

	public class IdentityModelTests
	{
		/// <summary>
		/// Namespace URIs used to find SAML elements by local name.
		/// </summary>
		const string Saml = "urn:oasis:names:tc:SAML:2.0:assertion";
		const string Samlp = "urn:oasis:names:tc:SAML:2.0:protocol";

		/// <summary>
		/// The test identity provider's signing certificate with its private key (RSA 1024, CN=test-idp,
		/// password "test"; made with openssl for these tests).
		/// </summary>
		const string IdentityProviderPfx =
			"MIIGAQIBAzCCBccGCSqGSIb3DQEHAaCCBbgEggW0MIIFsDCCAq8GCSqGSIb3DQEHBqCCAqAwggKcAgEAMIIClQYJKoZIhvcNAQcBMBwGCiqGSIb3DQEMAQMw"
			+ "DgQIhGa1oPh08KoCAggAgIICaOZnAxPc51KFjyu7fio4i2VTKF2NebzjH733GDcrEus9GovMowX2vi7f87dKVC8MAu0Ay7ilZ7MphG1Foq7a43Kns7FIAB5v"
			+ "FgwUJdTFu3chIqol7gQF8TIi2NT1wW8XwR8b9jXeg1WXZ3ysdEIYHcZtNKnwLbSA2QuYexUfsqpHZjXPcdf4XvyAyzEYeiZju1P3ARCCeDHYBaS/J5W2y1Ml"
			+ "dFh4iaLTBPlPJQmn0Fvqik9gkM4N8H1B94lVDxRLxJNmDiUJZWu/7/ExUP3Gj229jE0DYpxhcO3M6Pbn7IiaFuJPJqQodkphTnWr/E09NYGvnpZ6/8TGozvU"
			+ "62vtLfrItv3N6Ea70t9Ph7NzooQn8IZL87uQ/M42+hvydXZDeSauPlwiJzuZ42QQ6fvX+6glSjV1znhhksG0HDxZ0QQcHQo4giar4po+qN9W49/AkCJk0yOB"
			+ "DisBz9UCG+lVtAP5VwtJucLF89FKP3eX21g1khYY//rLpljg6Rfql84YGGxCw1hxJizShOepSmCeLzbL95vUFmVl8fvV1cg91DdJMHilpIYmPYdt1lh1QAgb"
			+ "pCk6BeNcyveME9e4gs+9JXQREUctpKvLixKvRIN2+pmylRZRm5q9Zo/F4gFBga2BlqFY6ItDNGqseWImWV3INw3W/mIrKsoEcSrpRByNT5xKFQhjnFo//VnI"
			+ "7w/+vaudkkRg1LK1z8cYhBHkITuUG1LbEEUsVj+BaSZ18m4zegugDcl73N3o1ZtHvJwF0veBhtHH3gYaigzm9ewNayTZtStKjZQdBsKpz11ULFdcf7rYpSin"
			+ "ul304ywwggL5BgkqhkiG9w0BBwGgggLqBIIC5jCCAuIwggLeBgsqhkiG9w0BDAoBAqCCAqYwggKiMBwGCiqGSIb3DQEMAQMwDgQIPGvkGWQA6ewCAggABIIC"
			+ "gOj3/fLN5Np2D5E+tZaUkwl1/s34uVcHsHZeIeaxtNTdsHsPJFVo1TIggZsughjRm3J/C2hX+ockfQveBomF/uyr6FMNfi1ju2LEJfiNEY+9ZSCZOkVrvYeb"
			+ "XeFUSdkEqI43RGL+RytlYEe9WDQ4uk57Q1JKtUm0bNc0F1SPvQmrMxyIOtCDkSfdH15F573Jf4MQ/bN8Q8PyNkbRjqltpNk9Fr/WYHmwJKFocTs+i6sYwIIC"
			+ "mSMu7C1Q7bT/hDeY6xdBQjseSU5eNWH7keOwnXbtVlq+9Q4IAO6klyqs4xj7kWgGXScayvUIR+oSVbdhClcEfMjwU+RVfSxTgE0kTKDQRq8frW6Hi7sdouDS"
			+ "XXSooQRr4zh9pz3lr4XLYkgarA0gpeQEJUq7FLI63lmIGGbkLiOn4d1OOi0B9c51Q/8611+dca1oOqIGjZX5NNdMQS1d9Sc9cPBWftD8G/NoxyHJSUsUlfOc"
			+ "WXflQJ4ihUDUM3CLnLuuMCZGJdu+7EOsJwlNooONvfIhAaQibE6Oi6+DIoQXcFR0WBDwQsS39A0F8HUqaior5o0pZtWFLYTJ4ZcV6qotzjRpX0Bqvc964Y/s"
			+ "zUCd9NHiMlCtJ5oqU+4TTqgmVCj38MYkeW2r0+1ROxdHnaNPpyUHYTj4LwPaGOggceuVKkMuKTGc9260qTpeCQ+se9Dqo5pC2qafjS1wK3/JbsAiTIXthfSo"
			+ "RNY3AyAHcedC+1MnAnqdlCOf4d0d36boZJvOQBsHdyk734pjhjXpzsQnwleBTseQEcYkIikE3kaGB11qluzlFZVTnlsFqzl9hnWQBbgLPi3sahCr8sMNyYFt"
			+ "S0THQaO2dGVUPekxJTAjBgkqhkiG9w0BCRUxFgQU6KFWzoXjoWykDBNUWgW4JJJ1gEowMTAhMAkGBSsOAwIaBQAEFADSH+nq7omtXL1keNMDhv5u0gyaBAgJ"
			+ "5zHDt2AKoAICCAA=";

		static X509Certificate2 IdentityProviderCertificate()
		{
			// The password opens the PFX; the private key signs assertions, and the public key
			// encrypts them and verifies the request signatures.
			return new X509Certificate2(Convert.FromBase64String(IdentityProviderPfx), "test", X509KeyStorageFlags.Exportable);
		}

		// ---- 013: JWT signing keys ----

		sealed class KeySetConfiguration : ISigningKeyRetrieverConfiguration
		{
			/// <summary>
			/// Points the resolver at a JSON web key set URI, with no certificate options.
			/// </summary>
			public KeySetConfiguration(string uri) { DiscoveryUri = uri; }
			public string DiscoveryUri { get; private set; }
			public OAuthDiscoveryKind DiscoveryKind { get { return OAuthDiscoveryKind.JsonWebKeySet; } }
			public IEnumerable<IIdentityProviderCertificateLoadOptions> IdentityProviderCertificateOptions { get { return null; } }
		}

		/// <summary>
		/// Serves one RSA public key as a JSON web key set on a loopback port, counting the requests.
		/// </summary>
		sealed class KeySetServer : IDisposable
		{
			readonly HttpListener listener = new HttpListener();
			/// <summary>
			/// The fixed JSON served to every request.
			/// </summary>
			readonly string body;
			/// <summary>
			/// Incremented on the serving thread with Interlocked and read by the test once
			/// validation is done.
			/// </summary>
			public int Requests;

			public KeySetServer(RSAParameters key, string keyId)
			{
				// The JWK carries the modulus and exponent base64url-encoded; kid is matched
				// against the token header's key id.
				body = "{\"keys\":[{\"kty\":\"RSA\",\"use\":\"sig\",\"kid\":\"" + keyId + "\",\"n\":\"" + Base64UrlEncoder.Encode(key.Modulus) + "\",\"e\":\"" + Base64UrlEncoder.Encode(key.Exponent) + "\"}]}";
				// Binding port 0 lets the system pick a free loopback port; it is released right
				// away so the HTTP listener can take it.
				var probe = new TcpListener(IPAddress.Loopback, 0);
				probe.Start();
				int port = ((IPEndPoint)probe.LocalEndpoint).Port;
				probe.Stop();
				// HttpListener prefixes must end with a slash.
				Url = "http://127.0.0.1:" + port + "/keys/";
				listener.Prefixes.Add(Url);
				listener.Start();
				// A background thread doesn't keep the process alive after the tests end.
				new Thread(Serve) { IsBackground = true }.Start();
			}

			public string Url { get; private set; }

			void Serve()
			{
				try
				{
					while (true)
					{
						// GetContext blocks until a request arrives; once Dispose closes the
						// listener it throws, and the catch below ends the loop.
						var context = listener.GetContext();
						Interlocked.Increment(ref Requests);
						byte[] bytes = Encoding.UTF8.GetBytes(body);
						context.Response.ContentType = "application/json";
						context.Response.OutputStream.Write(bytes, 0, bytes.Length);
						context.Response.Close();
					}
				}
				catch (Exception) { }
			}

			public void Dispose() { listener.Close(); }
		}

		static string Jwt(RSA key, string keyId)
		{
			// Issuer and audience match the validation parameters; the token expires five minutes
			// after it is created.
			return new JwtSecurityTokenHandler().CreateEncodedJwt(new SecurityTokenDescriptor
			{
				Issuer = "https://idp.test",
				Audience = "sequence",
				Subject = new ClaimsIdentity(new[] { new Claim("sub", "alice") }),
				Expires = DateTime.UtcNow.AddMinutes(5),
				// The library caches signature providers by key id; the forged token must be signed with its own key.
				SigningCredentials = new SigningCredentials(new RsaSecurityKey(key) { KeyId = keyId, CryptoProviderFactory = new CryptoProviderFactory { CacheSignatureProviders = false } }, SecurityAlgorithms.RsaSha256)
			});
		}

		[Fact]
		public void SigningKeysResolverValidatesATokenOfTheKeySetAndRefusesAnotherKey()
		{
			// Only the first key's public part is published; the other key signs the forged
			// tokens.
			using (var identityProviderKey = new RSACryptoServiceProvider(2048))
			using (var otherKey = new RSACryptoServiceProvider(2048))
			using (var keySet = new KeySetServer(identityProviderKey.ExportParameters(false), "idp-1"))
			{
				// The resolver comes from a shared collection, keyed by the configuration's
				// discovery settings.
				var resolver = SigningKeyResolverCollection.Instance.GetResolver(new KeySetConfiguration(keySet.Url));
				var parameters = new TokenValidationParameters
				{
					ValidIssuer = "https://idp.test",
					ValidAudience = "sequence",
					IssuerSigningKeyResolver = resolver.IssuerSigningKeyResolver
				};
				var handler = new JwtSecurityTokenHandler();

				SecurityToken validated;
				// The first validation fetches the key set once and resolves the key by its id.
				handler.ValidateToken(Jwt(identityProviderKey, "idp-1"), parameters, out validated);
				Assert.Equal("alice", ((JwtSecurityToken)validated).Subject);

				// Same key id, another key: the cached key doesn't verify it.
				Assert.Throws<SecurityTokenInvalidSignatureException>(() => handler.ValidateToken(Jwt(otherKey, "idp-1"), parameters, out validated));

				// An unknown key id soon after a fetch is refused without fetching the keys again (the throttle).
				Assert.ThrowsAny<SecurityTokenException>(() => handler.ValidateToken(Jwt(otherKey, "idp-2"), parameters, out validated));
				// One request in total shows that the later key-id match used the cached set, and
				// that the unknown id did not trigger a fetch.
				Assert.Equal(1, keySet.Requests);
			}
		}

		// ---- 014: OpenID Connect sign-in ----

		[Fact]
		public void SignInInitiationRedirectsToTheAuthorityWithStateAndANonceCookie()
		{
			using (var site = new IdentitySite("SelleZo.Sequence.IdentityModel.Services.OpenIdConnectAuthenticationHttpModule, SelleZo.Sequence.IdentityModel.OpenIdConnect",
				"openIdConnect", "SelleZo.Sequence.IdentityModel.OpenIdConnect.Configuration.OpenIdConnectConfigurationSection, SelleZo.Sequence.IdentityModel.OpenIdConnect",
				"<openIdConnect discoveryKind=\"JsonWebKeySet\" discoveryUri=\"http://127.0.0.1/keys\" authority=\"https://127.0.0.1/authorize\""
				+ " tokenEndpoint=\"https://127.0.0.1/token\" logoutEndpoint=\"https://127.0.0.1/logout\" validIssuer=\"https://127.0.0.1\""
				+ " tokenRequestAuthorizationMethod=\"client_secret_post\" clientId=\"sequence\" clientSecret=\"secret\" authorizationRequestHttpMethod=\"GET\""
				+ " cookieEncryptionKey=\"0123456789abcdefghijklmn\" cookieEncryptionInitializationVector=\"iv-bytes\" />"))
			{
				// A GET to the sign-in initiation endpoint, carrying the URL to return to after
				// sign-in.
				Exchange response = site.Send("GET", "/oidcServices/SignInInitiation?ReturnUrl=%2FDefault.aspx", null);

				Assert.Equal(302, response.Status);
				string location = response.ResponseHeaders.First(h => h.Key == "Location").Value;
				Assert.StartsWith("https://127.0.0.1/authorize?", location);
				var query = HttpUtility.ParseQueryString(new Uri(location).Query);
				Assert.Equal("sequence", query["client_id"]);
				Assert.Equal("code", query["response_type"]);
				// The redirect URI is built from the request's host and the module's response
				// path.
				Assert.Equal("http://127.0.0.1/oidcServices/signinresponse", query["redirect_uri"]);
				// The state is the return URL encoded as UTF-16 bytes in base64, so decoding with
				// Encoding.Unicode gives back the URL.
				Assert.Equal("/Default.aspx", Encoding.Unicode.GetString(Convert.FromBase64String(query["state"])));

				// The nonce and state are kept in a cookie named after the nonce, to be checked on the way back.
				string cookieName;
				// The cookie name is the prefix plus the base64 SHA-256 of the nonce's UTF-8
				// bytes, URL-encoded so that '+', '/' and '=' become escapes.
				using (var sha256 = SHA256.Create())
					cookieName = "OpenIdConnect.nonce." + HttpUtility.UrlEncode(Convert.ToBase64String(sha256.ComputeHash(Encoding.UTF8.GetBytes(query["nonce"]))));
				// Only the name is checked; the cookie's encrypted value isn't read.
				Assert.Contains(response.ResponseHeaders, h => h.Key == "Set-Cookie" && h.Value.StartsWith(cookieName + "="));
			}
		}

		// ---- 057: SAML sign-in ----

		static XmlDocument SamlResponse(string nameId)
		{
			// UTC timestamps to the second bound the assertion's validity: it starts now and ends
			// five minutes later.
			string now = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ssZ");
			string later = DateTime.UtcNow.AddMinutes(5).ToString("yyyy-MM-ddTHH:mm:ssZ");
			// Whitespace is preserved so that the XML signed and the XML later posted as OuterXml
			// stay identical.
			var document = new XmlDocument { PreserveWhitespace = true };
			// The assertion's ID "_a1" is the target of the reference in SignAssertion.
			document.LoadXml("<samlp:Response xmlns:samlp=\"" + Samlp + "\" xmlns:saml=\"" + Saml + "\" ID=\"_r1\" Version=\"2.0\" IssueInstant=\"" + now + "\" InResponseTo=\"_q1\">"
				+ "<saml:Issuer>https://idp.test</saml:Issuer>"
				+ "<samlp:Status><samlp:StatusCode Value=\"urn:oasis:names:tc:SAML:2.0:status:Success\" /></samlp:Status>"
				+ "<saml:Assertion ID=\"_a1\" Version=\"2.0\" IssueInstant=\"" + now + "\"><saml:Issuer>https://idp.test</saml:Issuer>"
				+ "<saml:Subject><saml:NameID>" + nameId + "</saml:NameID><saml:SubjectConfirmation Method=\"urn:oasis:names:tc:SAML:2.0:cm:bearer\"><saml:SubjectConfirmationData NotOnOrAfter=\"" + later + "\" /></saml:SubjectConfirmation></saml:Subject>"
				+ "<saml:Conditions NotBefore=\"" + now + "\" NotOnOrAfter=\"" + later + "\"><saml:AudienceRestriction><saml:Audience>http://127.0.0.1/sp</saml:Audience></saml:AudienceRestriction></saml:Conditions>"
				+ "<saml:AuthnStatement AuthnInstant=\"" + now + "\"><saml:AuthnContext><saml:AuthnContextClassRef>urn:oasis:names:tc:SAML:2.0:ac:classes:Password</saml:AuthnContextClassRef></saml:AuthnContext></saml:AuthnStatement>"
				+ "</saml:Assertion></samlp:Response>");
			return document;
		}

		/// <summary>
		/// Signs the assertion as the identity provider does: an enveloped signature after its issuer.
		/// </summary>
		static void SignAssertion(XmlDocument response, X509Certificate2 certificate)
		{
			var assertion = (XmlElement)response.GetElementsByTagName("Assertion", Saml)[0];
			// The signature is computed over the assertion element only, not the whole response.
			var signedXml = new SignedXml(assertion) { SigningKey = certificate.PrivateKey };
			signedXml.SignedInfo.CanonicalizationMethod = SignedXml.XmlDsigExcC14NTransformUrl;
			// The reference must name the assertion's ID; if the two differ, the signature fails.
			var reference = new Reference("#_a1");
			// The enveloped transform leaves the Signature element out of the digest, which it
			// must, since the signature is placed inside the assertion it signs.
			reference.AddTransform(new XmlDsigEnvelopedSignatureTransform());
			reference.AddTransform(new XmlDsigExcC14NTransform());
			signedXml.AddReference(reference);
			// The certificate is carried in KeyInfo along with the signature.
			signedXml.KeyInfo.AddClause(new KeyInfoX509Data(certificate));
			signedXml.ComputeSignature();
			// The assertion's first child is its Issuer (the literal has no whitespace), so the
			// signature goes right after it, as SAML's schema orders them.
			assertion.InsertAfter(response.ImportNode(signedXml.GetXml(), true), assertion.FirstChild);
		}

		/// <summary>
		/// A site whose SAML module has the identity provider's certificate as the partner's and, as the
		/// service provider's own, the same key pair (a file with its private key).
		/// </summary>
		static IdentitySite SamlSite(string folder, X509Certificate2 certificate, string binding = "HTTP-POST", string partnerAttributes = "")
		{
			string certificateFile = Path.Combine(folder, "idp.cer");
			// Only the public certificate is written for the partner; sp.pfx receives the same PFX
			// bytes, so the service provider's key pair is the identity provider's.
			File.WriteAllBytes(certificateFile, certificate.Export(X509ContentType.Cert));
			string keyFile = Path.Combine(folder, "sp.pfx");
			File.WriteAllBytes(keyFile, Convert.FromBase64String(IdentityProviderPfx));

			// The binding name completes the binding URN, and partnerAttributes is appended inside
			// the partner element, so it must start with a space.
			return new IdentitySite("SelleZo.Sequence.IdentityModel.Services.SamlAuthenticationModule, SelleZo.Sequence.IdentityModel.Saml2",
				"saml", "SelleZo.Sequence.IdentityModel.Configuration.SamlConfigurationSection, SelleZo.Sequence.IdentityModel.Saml2",
				"<saml enabled=\"true\" modulePath=\"/AuthServices\" samlCommandFactoryType=\"SelleZo.Sequence.IdentityModel.Commands.CommandFactory, SelleZo.Sequence.IdentityModel.Saml2\">"
				+ "<serviceProvider name=\"http://127.0.0.1/sp\" localCertificateFile=\"" + keyFile + "\" localCertificatePassword=\"test\" />"
				+ "<partnerIdentityProviders><add name=\"https://idp.test\" localCertificateFile=\"" + keyFile + "\" partnerCertificateFile=\"" + certificateFile + "\""
				+ " singleSignOnServiceUrl=\"https://idp.test/sso\" singleSignOnServiceBinding=\"urn:oasis:names:tc:SAML:2.0:bindings:" + binding + "\" signAuthnRequest=\"true\" wantAssertionSigned=\"true\"" + partnerAttributes
				// Mono gives a TimeSpan setting declared by attribute no default (null): these two are given.
				+ " logoutRequestLifeTime=\"00:03:00\" clockSkew=\"00:00:00\" /></partnerIdentityProviders>"
				+ "</saml>");
		}

		[Fact]
		public void AssertionConsumerChecksTheAssertionSignatureAndRefusesAnAlteredAssertion()
		{
			X509Certificate2 certificate = IdentityProviderCertificate();
			string folder = Path.Combine(Path.GetTempPath(), "sz-idp-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);

			using (var site = SamlSite(folder, certificate))
			{
				XmlDocument signed = SamlResponse("alice");
				SignAssertion(signed, certificate);
				// Response bodies are checked only after both posts.
				Exchange accepted = Post(site, signed);

				XmlDocument altered = SamlResponse("alice");
				SignAssertion(altered, certificate);
				// Changing the NameID after signing changes the assertion's digest, so the
				// signature no longer verifies.
				altered.GetElementsByTagName("NameID", Saml)[0].InnerText = "mallory";
				Exchange refused = Post(site, altered);

				// The failure surfaces as a server error whose page carries the exception message.
				Assert.Equal(500, refused.Status);
				Assert.Contains("The SAML assertion signature failed to verify.", TestSites.Body(refused));

				// The signed one passes every check and reaches the claims, which the framework's SAML 2.0
				// token classes make: Mono has none of them, so the request ends there.
				Assert.DoesNotContain("failed to verify", TestSites.Body(accepted));
				Assert.Contains("System.IdentityModel.Tokens.Saml2SecurityToken", TestSites.Body(accepted));
			}
			// The folder is removed after the using block has disposed the site.
			Directory.Delete(folder, true);
		}

		[Fact]
		public void SignInPostsASignedAuthenticationRequestToTheIdentityProvider()
		{
			X509Certificate2 certificate = IdentityProviderCertificate();
			string folder = Path.Combine(Path.GetTempPath(), "sz-idp-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);

			using (var site = SamlSite(folder, certificate))
			{
				Exchange response = site.Send("GET", "/AuthServices/SignIn?ReturnUrl=%2FDefault.aspx", null);

				// The POST binding answers with a page holding an auto-posting form, not a
				// redirect.
				Assert.Equal(200, response.Status);
				var form = new XmlDocument();
				// The doctype is removed so that XmlDocument can parse the page, which must be
				// well-formed XML.
				form.LoadXml(TestSites.Body(response).Replace("<!DOCTYPE html>", ""));
				Assert.Equal("https://idp.test/sso?binding=urn:oasis:names:tc:SAML:2.0:bindings:HTTP-POST", ((XmlElement)form.GetElementsByTagName("form")[0]).GetAttribute("action"));
				// Inputs are keyed by name; a duplicate name would make ToDictionary throw.
				var fields = form.GetElementsByTagName("input").Cast<XmlElement>().ToDictionary(input => input.GetAttribute("name"), input => input.GetAttribute("value"));
				// The relative return URL comes back absolute in RelayState.
				Assert.Equal("http://127.0.0.1/Default.aspx", fields["RelayState"]);

				var request = new XmlDocument { PreserveWhitespace = true };
				// SAMLRequest carries the request XML as UTF-8 bytes in base64.
				request.LoadXml(Encoding.UTF8.GetString(Convert.FromBase64String(fields["SAMLRequest"])));
				Assert.Equal("AuthnRequest", request.DocumentElement.LocalName);
				Assert.Equal("http://127.0.0.1/AuthServices/Acs?binding=urn:oasis:names:tc:SAML:2.0:bindings:HTTP-POST", request.DocumentElement.GetAttribute("AssertionConsumerServiceURL"));
				Assert.Equal("http://127.0.0.1/sp", request.GetElementsByTagName("Issuer", Saml)[0].InnerText);

				// Signed with the service provider's key.
				var signedXml = new SignedXml(request.DocumentElement);
				signedXml.LoadXml((XmlElement)request.GetElementsByTagName("Signature", SignedXml.XmlDsigNamespaceUrl)[0]);
				// Because the service provider's key pair is the certificate's, the certificate's
				// public key verifies the signature; true checks only the signature, not the
				// certificate chain.
				Assert.True(signedXml.CheckSignature(certificate, true));
			}
			Directory.Delete(folder, true);
		}

		[Fact]
		public void AssertionConsumerAcceptsASignedAssertionWithoutConditions()
		{
			X509Certificate2 certificate = IdentityProviderCertificate();
			string folder = Path.Combine(Path.GetTempPath(), "sz-idp-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);

			using (var site = SamlSite(folder, certificate))
			{
				XmlDocument response = SamlResponse("alice");
				XmlNode conditions = response.GetElementsByTagName("Conditions", Saml)[0];
				// Conditions is removed before signing, so the signature still covers the
				// assertion as posted.
				conditions.ParentNode.RemoveChild(conditions);
				SignAssertion(response, certificate);
				Exchange accepted = Post(site, response);

				// Conditions are optional: the assertion reaches the claims (see above) instead of failing in its trace.
				Assert.DoesNotContain("NullReferenceException", TestSites.Body(accepted));
				Assert.Contains("System.IdentityModel.Tokens.Saml2SecurityToken", TestSites.Body(accepted));
			}
			Directory.Delete(folder, true);
		}

		[Fact]
		public void AssertionConsumerRefusesAPlainAssertionWhenEncryptionIsWanted()
		{
			X509Certificate2 certificate = IdentityProviderCertificate();
			string folder = Path.Combine(Path.GetTempPath(), "sz-idp-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);

			using (var site = SamlSite(folder, certificate, partnerAttributes: " wantAssertionEncrypted=\"true\""))
			{
				XmlDocument signed = SamlResponse("alice");
				SignAssertion(signed, certificate);
				// Signed but not encrypted, the assertion is refused because this partner wants
				// encrypted assertions.
				Exchange refused = Post(site, signed);

				Assert.Equal(500, refused.Status);
				Assert.Contains("SAML assertion is not encrypted", TestSites.Body(refused));
			}
			Directory.Delete(folder, true);
		}

		[Fact]
		public void SignInByRedirectSignsTheQueryAndNotTheRequestXml()
		{
			X509Certificate2 certificate = IdentityProviderCertificate();
			string folder = Path.Combine(Path.GetTempPath(), "sz-idp-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);

			using (var site = SamlSite(folder, certificate, "HTTP-Redirect"))
			{
				Exchange response = site.Send("GET", "/AuthServices/SignIn?ReturnUrl=%2FDefault.aspx", null);

				// With the redirect binding, the request and its signature travel in the Location
				// query.
				var query = HttpUtility.ParseQueryString(new Uri(response.ResponseHeaders.First(h => h.Key == "Location").Value).Query);
				Assert.NotNull(query["Signature"]);
				var request = new XmlDocument();
				// SAMLRequest is raw deflate in base64, which DeflateStream inflates with no zlib
				// header.
				using (var inflated = new StreamReader(new System.IO.Compression.DeflateStream(new MemoryStream(Convert.FromBase64String(query["SAMLRequest"])), System.IO.Compression.CompressionMode.Decompress)))
					request.LoadXml(inflated.ReadToEnd());
				Assert.Equal("AuthnRequest", request.DocumentElement.LocalName);
				// No signature inside the request XML shows that only the query was signed.
				Assert.Equal(0, request.GetElementsByTagName("Signature", SignedXml.XmlDsigNamespaceUrl).Count);
			}
			Directory.Delete(folder, true);
		}

		static Exchange Post(IdentitySite site, XmlDocument response)
		{
			// The binding is URL-encoded into the query, and the base64 response is URL-encoded
			// too, because '+', '/' and '=' aren't safe in a form body.
			return site.Send("POST", "/AuthServices/Acs?binding=" + HttpUtility.UrlEncode("urn:oasis:names:tc:SAML:2.0:bindings:HTTP-POST"),
				"SAMLResponse=" + HttpUtility.UrlEncode(Convert.ToBase64String(Encoding.UTF8.GetBytes(response.OuterXml)))
				+ "&RelayState=" + HttpUtility.UrlEncode("http://127.0.0.1/Default.aspx"));
		}

		[Fact]
		public void AssertionConsumerDecryptsAnEncryptedAssertionWithTheServiceProviderKey()
		{
			X509Certificate2 certificate = IdentityProviderCertificate();
			string folder = Path.Combine(Path.GetTempPath(), "sz-idp-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);

			using (var site = SamlSite(folder, certificate, partnerAttributes: " wantAssertionEncrypted=\"true\""))
			{
				XmlDocument response = SamlResponse("alice");
				SignAssertion(response, certificate);
				var assertion = (XmlElement)response.GetElementsByTagName("Assertion", Saml)[0];
				// A fresh 256-bit AES key encrypts the assertion.
				using (var aes = new RijndaelManaged { KeySize = 256 })
				{
					// The Element type marks that the whole assertion element, not just its
					// content, is encrypted.
					var encryptedData = new EncryptedData { Type = EncryptedXml.XmlEncElementUrl, EncryptionMethod = new EncryptionMethod(EncryptedXml.XmlEncAES256Url) };
					// The AES key is wrapped with RSA-OAEP under the certificate's public key; the
					// service provider holds the matching private key and can unwrap it.
					encryptedData.KeyInfo.AddClause(new KeyInfoEncryptedKey(new EncryptedKey { EncryptionMethod = new EncryptionMethod(EncryptedXml.XmlEncRSAOAEPUrl), CipherData = new CipherData(EncryptedXml.EncryptKey(aes.Key, (RSA)certificate.PublicKey.Key, true)) }));
					// Passing false encrypts the whole element; the signature was added before
					// this, so it is inside the encrypted data.
					encryptedData.CipherData.CipherValue = new EncryptedXml().EncryptData(assertion, aes, false);
					// The encrypted data is wrapped in an EncryptedAssertion, which replaces the
					// plain assertion in the response.
					XmlElement encrypted = response.CreateElement("saml", "EncryptedAssertion", Saml);
					encrypted.AppendChild(response.ImportNode(encryptedData.GetXml(), true));
					assertion.ParentNode.ReplaceChild(encrypted, assertion);
				}
				Exchange accepted = Post(site, response);

				// Decrypted with the service provider's own key, the assertion reaches the claims (see above).
				Assert.DoesNotContain("NullReferenceException", TestSites.Body(accepted));
				Assert.Contains("System.IdentityModel.Tokens.Saml2SecurityToken", TestSites.Body(accepted));
			}
			Directory.Delete(folder, true);
		}
	}
}
