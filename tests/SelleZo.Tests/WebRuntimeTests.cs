/*
 * Tests the web layer in two places. JSON writing, tabular writing, the clickjacking whitelist and
 * a few argument checks run in the test's own domain. Engine start, sign-in and XSRF tokens run
 * through WebRuntimeProbe inside an ASP.NET application domain that WebRuntimeDomain builds over a
 * temporary site. xUnit creates one WebRuntimeDomain per test class, so the class's tests share
 * one probe and one hosted domain, which is unloaded and deleted after them. Probe methods return
 * space-joined strings, so each test checks all its observations with one Assert.Equal.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Web;
using System.Xml;
using System.Xml.Linq;
using SelleZo.Sequence;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Security.Tokens;
using SelleZo.Sequence.Web;
using SelleZo.Sequence.Web.Json;
using SelleZo.Sequence.Web.Security;
using Xunit;

namespace SelleZo.Tests
{
	/// <summary>
	/// An ASP.NET application domain (as a web server makes one) over a temporary site folder whose
	/// web.config holds the engine's services with the authentication service, and the authentication
	/// and web sections; bin/ holds the built assemblies.
	/// </summary>
	public sealed class WebRuntimeDomain : IDisposable
	{
		/// <summary>
		/// Full path of the temporary site folder; the GUID in its name keeps separate runs apart,
		/// and Dispose deletes it recursively.
		/// </summary>
		readonly string site;

		public WebRuntimeDomain()
		{
			site = Path.Combine(Path.GetTempPath(), "sz-web-" + Guid.NewGuid().ToString("N"));
			// bin must exist before the copies, because ASP.NET loads a site's assemblies from
			// there, including the one that holds WebRuntimeProbe, which the new domain has to
			// load.
			Directory.CreateDirectory(Path.Combine(site, "bin"));
			// The test assembly (probe and provider), the engine's core assembly and its web
			// assembly.
			foreach (var assembly in new[] { typeof(WebRuntimeProbe).Assembly, typeof(AuthenticationService).Assembly, typeof(WorkflowEngineHttpModule).Assembly })
				File.Copy(assembly.Location, Path.Combine(site, "bin", Path.GetFileName(assembly.Location)));

			// The services element registers AuthenticationService with NamedUserProvider named by
			// assembly-qualified name; authentication is enabled, and XSRF protection is switched
			// on for the token tests.
			TestEngines.WriteConfiguration(Path.Combine(site, "web.config"), TestEngines.ServicesSection
				+ "<section name=\"authentication\" type=\"SelleZo.Sequence.Security.Configuration.AuthenticationConfigurationSection, SelleZo.Sequence\" />"
				+ "<section name=\"web\" type=\"SelleZo.Sequence.Web.Configuration.WebConfigurationSection, SelleZo.Sequence.Web\" />",
				"<sequence.engine>"
				+ "<services><add type=\"SelleZo.Sequence.Security.AuthenticationService, SelleZo.Sequence\" providers=\"" + typeof(WebRuntimeProbe.NamedUserProvider).AssemblyQualifiedName + "\" />"
				+ "<add type=\"SelleZo.Sequence.Runtime.WorkflowDesignService, SelleZo.Sequence\" /><add type=\"SelleZo.Sequence.Runtime.WorkflowExecutionService, SelleZo.Sequence\" />"
				+ "<add type=\"SelleZo.Sequence.Runtime.ObsService, SelleZo.Sequence\" /><add type=\"SelleZo.Sequence.Runtime.MessagingService, SelleZo.Sequence\" />"
				+ "<add type=\"SelleZo.Sequence.Dynamic.DynamicProxyRuntimeService, SelleZo.Sequence\" /></services>"
				+ "<authentication enabled=\"true\" />"
				+ "<web><security><xsrfProtection enabled=\"true\" /></security></web>"
				+ "</sequence.engine>");

			// Creates the application domain rooted at the site with virtual path "/" and returns
			// a remoting proxy to a probe made inside it, so every call on Probe crosses into that
			// domain.
			Probe = (WebRuntimeProbe)System.Web.Hosting.ApplicationHost.CreateApplicationHost(typeof(WebRuntimeProbe), "/", site);
		}

		public WebRuntimeProbe Probe { get; private set; }

		public void Dispose()
		{
			// Unloads the hosted domain first, then removes the folder and its copied assemblies.
			Probe.Unload();
			Directory.Delete(site, true);
		}
	}

	/// <summary>
	/// Runs inside <see cref="WebRuntimeDomain"/>; each call acts within a request of its own.
	/// </summary>
	public sealed class WebRuntimeProbe : MarshalByRefObject
	{
		/// <summary>
		/// Accepts only username tokens, and of those only "alice", as user 7; any other name gets
		/// null, which LoginRefusesAnUnknownUser relies on. It never creates tokens.
		/// </summary>
		public sealed class NamedUserProvider : AuthenticationProvider
		{
			public override bool CanCreateToken() { return false; }
			public override AuthenticationToken CreateToken() { return null; }
			public override bool CanAuthenticate(AuthenticationToken token) { return token is UsernameAuthenticationToken; }

			public override IUserInfo Authenticate(AuthenticationToken token)
			{
				return ((UsernameAuthenticationToken)token).Username == "alice" ? new TestUser { UserId = 7, UserName = "alice", DisplayName = "alice" } : null;
			}
		}

		/// <summary>
		/// A null lease means an infinite lifetime, so the proxy the fixture holds stays valid
		/// between tests however long they run.
		/// </summary>
		public override object InitializeLifetimeService()
		{
			return null;
		}

		public void Unload()
		{
			HttpRuntime.UnloadAppDomain();
		}

		static HttpContext NewRequest()
		{
			var context = new HttpContext(new HttpRequest("Default.aspx", "http://localhost/Default.aspx", ""), new HttpResponse(new StringWriter()));
			HttpContext.Current = context;
			return context;
		}

		public string StartEngine()
		{
			var engine = WorkflowEngineHttpModule.Engine;
			// Three booleans: whether the engine is started; whether it holds the configured
			// AuthenticationService plus execution and Obs services; and whether a second read of
			// Engine returns the same instance.
			return engine.IsStarted + " " + (engine.GetService<IAuthenticationService>() is AuthenticationService && engine.GetService<SelleZo.Sequence.Runtime.IWorkflowExecutionService>() != null && engine.GetService<SelleZo.Sequence.Runtime.IObsService>() != null) + " " + ReferenceEquals(engine, WorkflowEngineHttpModule.Engine);
		}

		/// <summary>
		/// Signs in, reports who the request and the security context act as, signs out and reports again.
		/// </summary>
		public string LoginAndLogout(string userName)
		{
			NewRequest();
			var loggedOut = 0;
			// Counts LoggedOut events; the handler is removed in finally so later calls on the
			// shared probe don't add to this count.
			EventHandler onLoggedOut = (s, e) => loggedOut++;
			AuthenticationManager.LoggedOut += onLoggedOut;
			try
			{
				// The login result, then who AuthenticationManager and SecurityManager each see;
				// for alice the test expects "True alice alice", for an unknown name "False - -".
				var result = AuthenticationManager.Login(userName, "") + " " + Name(AuthenticationManager.LoggedInUser) + " " + Name(SecurityManager.CurrentAuthenticatedUser);
				AuthenticationManager.Logout();
				// After Logout both names should be "-"; the tests expect one LoggedOut event even
				// when the login failed.
				return result + " | " + Name(AuthenticationManager.LoggedInUser) + " " + Name(SecurityManager.CurrentAuthenticatedUser) + " " + loggedOut;
			}
			finally
			{
				AuthenticationManager.LoggedOut -= onLoggedOut;
				HttpContext.Current = null;
			}
		}

		/// <summary>
		/// "-" stands for no user, keeping the result's word count fixed.
		/// </summary>
		static string Name(AuthenticatedUser user)
		{
			return user != null ? user.Name : "-";
		}

		/// <summary>
		/// Issues a token on one request and validates a form post on a second that carries
		/// <paramref name="cookieOf"/>'s cookie ("same", "other" or "none").
		/// </summary>
		public string IssueAndValidateXsrfToken(string cookieOf)
		{
			try
			{
				var first = NewRequest();
				// The token and the cookie come from this one call; the cookie is the first one
				// set on the response.
				string token = new XsrfProtectionTokenGenerator().GetXsrfToken(true, first, null);
				HttpCookie cookie = first.Response.Cookies[0];

				HttpCookie otherCookie = null;
				// For "other", a second request issues a token of its own only to obtain a cookie
				// that doesn't belong to the first token.
				if (cookieOf == "other")
				{
					var other = NewRequest();
					new XsrfProtectionTokenGenerator().GetXsrfToken(true, other, null);
					otherCookie = other.Response.Cookies[0];
				}

				// The validating request carries either no cookie ("none"), the first request's
				// cookie or the other one.
				var second = NewRequest();
				if (cookieOf == "same")
					second.Request.Cookies.Add(cookie);
				else if (cookieOf == "other")
					second.Request.Cookies.Add(otherCookie);

				try
				{
					// The token travels as the form field __SqXsrfTokenValue; a mismatch throws
					// InvalidOperationException, and its message becomes the result, e.g.
					// "Cross-site request detected".
					XsrfProtectionTokenValidator.Validate(second, new NameValueCollection { { "__SqXsrfTokenValue", token } });
					return "valid";
				}
				catch (InvalidOperationException ex)
				{
					return ex.Message;
				}
			}
			finally
			{
				HttpContext.Current = null;
			}
		}
	}

	public class WebRuntimeTests : IClassFixture<WebRuntimeDomain>
	{
		readonly WebRuntimeProbe probe;

		public WebRuntimeTests(WebRuntimeDomain domain)
		{
			probe = domain.Probe;
		}

		/// <summary>
		/// Its public properties are what the writers emit. Parent is object so a test can point it
		/// at the item itself, and the tabular test expects the members in this order.
		/// </summary>
		public class Item
		{
			public string Name { get; set; }
			public int Count { get; set; }
			public object Parent { get; set; }
			public List<int> Values { get; set; }
		}

		/// <summary>
		/// Writes with the default options, which the tabular test shows to be JSON mode.
		/// </summary>
		static string WriteJson(object value)
		{
			var text = new StringWriter();
			new JsonTextWriter(text).Write(value);
			return text.ToString();
		}

		/// <summary>
		/// Parses with the framework's JSON-to-XML reader: each member becomes an element, and a
		/// null becomes an element with type="null". Max quotas lift the size limits.
		/// </summary>
		static XElement ReadJson(string json)
		{
			using (var reader = JsonReaderWriterFactory.CreateJsonReader(Encoding.UTF8.GetBytes(json), XmlDictionaryReaderQuotas.Max))
				return XElement.Load(reader);
		}

		[Fact]
		public void JsonWriterOutputReadsBackAsJson()
		{
			var id = Guid.NewGuid();
			var value = new Dictionary<string, object>
			{
				{ "item", new Item { Name = "a \"b\" </script>", Count = 3, Values = new List<int> { 1, 2 } } },
				{ "id", id },
				{ "when", new DateTime(1970, 1, 2, 0, 0, 0, DateTimeKind.Utc) },
				{ "flag", true },
			};

			string json = WriteJson(value);
			XElement root = ReadJson(json);

			// The raw text must not contain "</script>", yet the value read back is unchanged, so
			// the writer escapes it rather than dropping it.
			Assert.DoesNotContain("</script>", json);
			Assert.Equal("a \"b\" </script>", (string)root.Element("item").Element("Name"));
			Assert.Equal("3", (string)root.Element("item").Element("Count"));
			Assert.Equal("null", (string)root.Element("item").Element("Parent").Attribute("type"));
			Assert.Equal(new[] { "1", "2" }, root.Element("item").Element("Values").Elements().Select(e => e.Value));
			// A Guid is written as 32 hex digits without hyphens, the "N" format.
			Assert.Equal(id.ToString("N"), (string)root.Element("id"));
			// 1970-01-02 UTC is one day after the epoch: 24 × 3600 × 1000 = 86400000 milliseconds.
			Assert.Equal("/Date(86400000)/", (string)root.Element("when"));
			Assert.Equal("true", (string)root.Element("flag"));
		}

		[Fact]
		public void JsonWriterRefusesACircularReference()
		{
			var item = new Item { Name = "self" };
			item.Parent = item;

			// The writer throws instead of recursing through Parent forever.
			Assert.Throws<InvalidOperationException>(() => WriteJson(item));
		}

		[Fact]
		public void TabularWriterWritesRowsAndTheirTypes()
		{
			var text = new StringWriter();
			// JavaScript mode is required; TabularWriterRefusesJsonMode shows that the default
			// mode is refused.
			var options = new JsonTextWriterOptions { Mode = JsonTextWriterMode.JavaScript };
			new TabularJsonTextWriter(text, options).WriteTable(new[] { new Item { Name = "x", Count = 1 }, new Item { Name = "y", Count = 2 } });
			string js = text.ToString();

			// Each row starts with an index into types (0 for both Item rows), then values in
			// member order, with null for the unset Parent and Values. The shape is listed once,
			// and a factory function rebuilds objects from rows.
			Assert.StartsWith("{data:[[0,'x',1,null,null],[0,'y',2,null,null]],types:[{type: 'Object',members: ['Name','Count','Parent','Values']}]", js);
			Assert.Contains("factory : function (row)", js);
		}

		[Fact]
		public void TabularWriterKeepsTheColumnNamesOfRowsFromTablesWithTheirColumnsInAnotherOrder()
		{
			var first = new System.Data.DataTable();
			first.Columns.Add("Name");
			first.Columns.Add("Count", typeof(int));
			first.Rows.Add("x", 1);
			var second = new System.Data.DataTable();
			second.Columns.Add("Count", typeof(int));
			second.Columns.Add("Name");
			second.Rows.Add(2, "y");
			var text = new StringWriter();
			var options = new JsonTextWriterOptions { Mode = JsonTextWriterMode.JavaScript };
			new TabularJsonTextWriter(text, options).WriteTable(new[] { first.Rows[0], second.Rows[0] });

			// Rows whose tables order their columns differently get separate type entries, 0 and
			// 1, so each row's values line up with its own column names.
			Assert.StartsWith("{data:[[0,'x',1],[1,2,'y']],types:[{type: 'Object',members: ['Name','Count']},{type: 'Object',members: ['Count','Name']}]", text.ToString());
		}

		[Fact]
		public void TabularWriterRefusesJsonMode()
		{
			var writer = new TabularJsonTextWriter(new StringWriter());

			Assert.Throws<InvalidOperationException>(() => writer.WriteTable(new[] { 1 }));
		}

		[Fact]
		public void ModuleStartsTheEngineWithTheConfiguredServices()
		{
			Assert.Equal("True True True", probe.StartEngine());
		}

		[Fact]
		public void LoginSignsInAKnownUserAndLogoutSignsOut()
		{
			Assert.Equal("True alice alice | - - 1", probe.LoginAndLogout("alice"));
		}

		[Fact]
		public void LoginRefusesAnUnknownUser()
		{
			Assert.Equal("False - - | - - 1", probe.LoginAndLogout("mallory"));
		}

		[Fact]
		public void XsrfTokenValidatesAgainstTheCookieIssuedWithIt()
		{
			Assert.Equal("valid", probe.IssueAndValidateXsrfToken("same"));
		}

		[Fact]
		public void XsrfValidationFailsWithoutTheCookieOrWithAnotherOne()
		{
			Assert.Equal("Cross-site request detected", probe.IssueAndValidateXsrfToken("none"));
			Assert.Equal("Cross-site request detected", probe.IssueAndValidateXsrfToken("other"));
		}

		[Fact]
		public void RedirectToAccessDeniedPageNeedsARequest()
		{
			// Called in the test's own domain, where no request is current, so it throws with this
			// message.
			var ex = Assert.Throws<InvalidOperationException>(() => AuthenticationManager.RedirectToAccessDeniedPage(false));
			Assert.Equal("HttpContext is a required parameter.", ex.Message);
		}

		[Fact]
		public void HttpContextWrapperRejectsNull()
		{
			Assert.Throws<ArgumentNullException>(() => new SelleZo.Sequence.Web.HttpContextWrapper(null));
		}

		[Fact]
		public void ClickjackingWhitelistMatchesThePathAndItsParameters()
		{
			// Whitelists ~/Framed.aspx for requests that carry the parameter "id".
			ClickjackingProtection.TryAddPathToWhitelist("~/Framed.aspx", "id");

			// The path matches regardless of case, and extra parameters are allowed as long as
			// "id" is among them; without "id" the page isn't whitelisted.
			Assert.True(ClickjackingProtection.IsWhitelisted("~/framed.aspx", new[] { "id", "x" }));
			Assert.False(ClickjackingProtection.IsWhitelisted("~/Framed.aspx", new[] { "x" }));
		}

		[Fact]
		public void ClickjackingWhitelistRejectsAPathThatIsNotAppRelative()
		{
			// A path that starts with "/" rather than "~/" throws ArgumentException and is not
			// added.
			Assert.Throws<ArgumentException>(() => ClickjackingProtection.TryAddPathToWhitelist("/Other.aspx"));
			Assert.False(ClickjackingProtection.IsPageOnWhitelist("/Other.aspx"));
		}

		[Fact]
		public void JsonWriterWritesAnEnumMemberAsItsNumber()
		{
			// Monday's underlying value is 1, so the writer should emit the number rather than the
			// name.
			XElement root = ReadJson(WriteJson(new Dictionary<string, object> { { "day", DayOfWeek.Monday } }));

			Assert.Equal("number", (string)root.Element("day").Attribute("type"));
			Assert.Equal("1", (string)root.Element("day"));
		}
	}
}
