/*
 * Handles the studio's application-level ASP.NET events and ties them to a license check.
 * Application_Start loads configuration values and page aliases into Application state.
 * Session_Start compares the license limits with the values the OBS service reports, and transfers
 * to an error page when one is exceeded. Application_BeginRequest and Application_Error send
 * oversized requests and unhandled exceptions to error pages. The license is validated through
 * LicenseContextProvider, guarded by licenseLock, and its limits are exposed as a read-only
 * dictionary by LicensedProductValues, where a missing limit becomes int.MaxValue.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.Configuration;
using System.Web.UI;
using SelleZo.Licensing;
using SelleZo.Licensing.Constraints;
using SelleZo.Sequence.Administration;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Design;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Web;
using SelleZo.Sequence.Web.Security;

namespace SelleZo.Sequence.Studio
{
	/// <summary>
	/// LicenseManager.Validate, called in LicenseContextProvider, uses this attribute to pick the
	/// provider that checks Global.
	/// </summary>
	[System.ComponentModel.LicenseProvider(typeof(LicenseProvider))]
	public class Global : HttpApplication, ILicenseProvider
	{
		/// <summary>
		/// Built lazily by CreateLicenseContext. It is an instance field, so each Global instance
		/// that ASP.NET creates validates and holds its own context.
		/// </summary>
		private LicenseContextProvider licenseContextProvider;
		/// <summary>
		/// Serializes construction of licenseContextProvider when several threads reach
		/// CreateLicenseContext at once.
		/// </summary>
		private readonly object licenseLock;
		public Global()
		{
			licenseLock = new object();
		}

		/// <summary>
		/// Static shortcut to the engine the HTTP module holds; Session_Start reaches the OBS
		/// service through it.
		/// </summary>
		public static IWorkflowEngine Engine
		{
			get { return WorkflowEngineHttpModule.Engine; }
		}

		protected void Application_Start(object sender, EventArgs e)
		{
			try
			{
				// Every step shares one try, so a failure is only logged and leaves later keys
				// unset. The aliases are stored before the query, so they are set even if the
				// query fails.
				AppConfig app = new AppConfig();
				Application["GlobalPath"] = string.Empty;
				Application["GlobalVirtualPath"] = string.Empty;
				Application["TreeQuota"] = app.GetValue("TreeQuota");
				Application["LocalPath"] = string.Empty;
				Application["NTName"] = string.Empty;
				Application["DBName"] = app.GetValue("DataBaseName");
				Application["DomainName"] = app.GetValue("DomainName");
				Application["RefreshTime"] = 300000;
				setApplicationFilesAlias(app);
				 
				// Only the first row's fldLogLevel is read, and the scalar is stored as returned.
				string sql = "Select top 1 fldLogLevel from tblCompanyParam";
				Application["LogLevel"] = Util.GetDataScalar(sql);
			}
			catch(Exception ex)
			{
				Util.LogError(ex, "global.asax", "Application_Start()");
			}
		}

		protected void Session_Start(object sender, EventArgs e)
		{
			string licenseValidationPage = System.Web.VirtualPathUtility.ToAbsolute("~/Error/LicenseValidationError.aspx");

			try 
			{
				// LicenseManager.Validate can throw LicenseException here, which the first catch
				// handles by transferring to the error page.
				var upperLimits = CreateLicenseContext();
				int users = (int) upperLimits.Constraints["users"];
				int developers = (int) upperLimits.Constraints["developers"];
				int workflowSpaces = (int) upperLimits.Constraints["workflowSpaces"];

				// Any finite limit switches on the count check. With all three limits at
				// int.MaxValue, the OBS service is never queried.
				bool obsVersion = (users != int.MaxValue || developers != int.MaxValue || workflowSpaces != int.MaxValue);

				if(obsVersion)
				{
					var obsService = Engine.GetService<IObsInternalService>();

					IDictionary<string, int> yields = obsService.GetProductValues();

					// TryGetValue leaves 0 for a missing key, so an absent count never exceeds its
					// limit.
					int usersYield;
					yields.TryGetValue("Users", out usersYield);

					int developersYield;
					yields.TryGetValue("Developers", out developersYield);

					int workflowSpacesYield;
					yields.TryGetValue("WorkflowSpaces", out workflowSpacesYield);

					// Only the first exceeded limit is reported, in the order users, developers,
					// workflow spaces. For example, a users limit of 10 and a yield of 12
					// transfers with Exceeds=Users and Number=12.
					if(usersYield > users)
					{
						// Server.Transfer ends the request by raising ThreadAbortException, which
						// the second catch logs as information.
						Server.Transfer(licenseValidationPage + "?Exceeds=Users&Number=" + usersYield + "&Allow" + users);
					}
					else if(developersYield > developers)
					{
						Server.Transfer(licenseValidationPage + "?Exceeds=Developers&Number=" + developersYield + "&Allow" + developers);
					}
					else if(workflowSpacesYield > workflowSpaces)
					{
						Server.Transfer(licenseValidationPage + "?Exceeds=WorkflowSpaces&Number=" + workflowSpacesYield + "&Allow" + workflowSpaces);
					}
				}
			}
			catch (LicenseException ex)
			{
				Util.LogError(ex, "Global.asax", "Session_Start");
				// The exception message becomes the Exceeds value, URL-encoded.
				Server.Transfer(licenseValidationPage + "?Exceeds=" + Server.UrlEncode(ex.Message));
			}
			catch (System.Threading.ThreadAbortException ex)
			{
				// ASP.NET raises the abort again at the end of this block, so logging is all that
				// happens here.
				string strSE = WebConfigurationManager.AppSettings["EventSourceName"];

				EventLog.WriteEntry(strSE, ex.Message, EventLogEntryType.Information,1);
			}
			catch(Exception ex)
			{
				Util.LogError(ex, "Global.asax", "Session_Start");
			}
		}

		/// <summary>
		/// Looks for SQL comment markers, an encoded dash sequence and a script tag. On the first
		/// match, RedirectToMain writes its script and ends the response.
		/// </summary>
		protected bool SafeStr(string Value)
		{
			if (Value.IndexOf("--") != -1)
			{
				RedirectToMain();
				return false;
			}
			if (Value.IndexOf("%2d-") != -1)
			{
				RedirectToMain();
				return false;
			}
			if (Value.IndexOf("/*") != -1)
			{
				RedirectToMain();
				return false;
			}
			if (Value.IndexOf("*/") != -1)
			{
				RedirectToMain();
				return false;
			}
			if (Value.IndexOf("<script") != -1)
			{
				RedirectToMain();
				return false;
			}
			return true;
		}

		protected void Application_BeginRequest(Object sender, EventArgs e)
		{
			try
			{
				// This will invoke the Form property which parses the request content and store it in local member.
				Request.Form.ToString();
			}
				
			catch (HttpException httpEx)
			{
				// Compares the lower-cased message with ASP.NET's English wording exactly, so only
				// that text counts as an oversized request.
				if (httpEx.Message.ToLower() == "maximum request length exceeded.")
				{
					string lengthErrorPage = VirtualPathUtility.ToAbsolute("~/Error/RequestLengthError.aspx");
					// The script moves window.top, so the error page replaces the whole window
					// rather than just a frame.
					Response.Write("<script type=\"text/javascript\">\n<!--\n\t");
					Response.Write("window.top.location.href=\"" + lengthErrorPage + "\";\n");
					Response.Write("//-->\n</script>\n");
					// Response.End stops the request here, so the event-log entry below is written
					// only for other HttpExceptions.
					Response.End();
				}

				string strSE = WebConfigurationManager.AppSettings["EventSourceName"];
				EventLog.WriteEntry(strSE, httpEx.Message, EventLogEntryType.Error);
			}

			catch(Exception ex)
			{
				string strSE = WebConfigurationManager.AppSettings["EventSourceName"];

				EventLog.WriteEntry(strSE, ex.Message, EventLogEntryType.Error);
			}
		}

		protected void Application_Error(Object sender, EventArgs e)
		{
			Exception applicationException = Server.GetLastError();

			// Catches a CheckoutException raised directly; a wrapped one is taken from
			// HttpUnhandledException below.
			CheckoutException checkoutException = applicationException as CheckoutException;

			HttpException httpException = null;

			if (applicationException is HttpUnhandledException)
			{
				checkoutException = applicationException.InnerException as CheckoutException;

				// Only a wrapped HttpException is examined, so an unwrapped request-length error
				// falls into the logging branch.
				httpException = applicationException.InnerException as HttpException;
			}

			bool redirecting = true;

			if (HttpContext.Current.Handler is Page)
			{
				ScriptManager sm = ScriptManager.GetCurrent(HttpContext.Current.Handler as Page);

				// During an ASP.NET AJAX async postback no branch redirects: the logging branch
				// still logs, and the other two do nothing.
				if (sm != null && sm.IsInAsyncPostBack)
				{
					redirecting = false;
				}
			}

			string url = null;

			if ((httpException != null) && (httpException.Message.ToLower() == "maximum request length exceeded."))
			{
				if (redirecting)
				{
					url = VirtualPathUtility.ToAbsolute("~/Error/RequestLengthError.aspx");

					Response.Redirect(url);

					return;
				}
			}

			else if (checkoutException == null)
			{
				string sEventSource = WebConfigurationManager.AppSettings["EventSourceName"];

				string logName = WebConfigurationManager.AppSettings["EventLogName"];

				string sEventMessageShort = applicationException.Message;

				string sEventMessageFull = "Url: " + Request.Path + " \n";
 
				sEventMessageFull = sEventMessageFull + " Error: " + sEventMessageShort + " \n";
 
				sEventMessageFull = sEventMessageFull + " Inner Error: " + (applicationException.InnerException != null ? (applicationException.InnerException.Message + " \n") : ("\n"));

				sEventMessageFull = sEventMessageFull + " StackTrace: " + applicationException.StackTrace + "\n";
 
				// The source is created under EventLogName if it does not exist yet.
				if(!EventLog.SourceExists(sEventSource))
				{
					EventLog.CreateEventSource(sEventSource,logName);
				}

				// Written with event ID 220 before the redirect check, so async postbacks are
				// logged too.
				EventLog.WriteEntry(sEventSource, sEventMessageFull, EventLogEntryType.Error, 220);

				// Writes the Inner Exception messages also. 
				if (redirecting)
				{
					StringBuilder sb = new StringBuilder();

					// Walks the InnerException chain, one message per line. For example, an
					// HttpUnhandledException wrapping a NullReferenceException gives two lines.
					for (Exception err = applicationException; err != null; err = err.InnerException)
					{
						sb.AppendFormat("{0}\n", err.Message);
					}

					url = VirtualPathUtility.ToAbsolute("~/Error/Custom_Error.aspx");

					Response.Redirect(url + "?errorMessage=" + AntiXss.UrlEncode(sb.ToString()));

					return;
				}
			}
 
			else
			{
				if (redirecting)
				{
					// For example, a wrapped CheckoutException with message "Locked" redirects to
					// the app-rooted CheckoutExceptionPage.aspx?message=Locked.
					url = VirtualPathUtility.ToAbsolute("~/Error/CheckoutExceptionPage.aspx?message=" + checkoutException.Message);

					Response.Redirect(url);
				}
			}
		}

		/// <summary>
		/// Maps page names to the file names other pages read back from Application state. Login
		/// reads the "Main.aspx" and "Default.aspx" entries, and Main reads "Default.aspx".
		/// </summary>
		protected void setApplicationFilesAlias(AppConfig app) 
		{
			Application["ToolBar.asp"] = "ToolBar.aspx";
			Application["Default.aspx"] = "Default.aspx";
			Application["Login.asp"] = "Login.aspx";
			Application["Main.aspx"] = "Main.aspx";
		}

		/// <summary>
		/// Logs a warning, writes a script that moves the top window to the page Util.GetLoginPage
		/// names, then ends the response.
		/// </summary>
		protected void RedirectToMain()
		{		
			Util.LogWarning("Malicious script was used.");

			string mainPage = VirtualPathUtility.ToAbsolute("~/" + Util.GetLoginPage());

			Response.Write("<script type=\"text/javascript\">\n<!--\n\t");
			Response.Write("window.top.location.href=\"" + mainPage + "\";\n");
			Response.Write("//-->\n</script>\n");
			Response.End();
		}

		/// <summary>
		/// Any failure, LicenseException included, is swallowed and returned as null, whereas
		/// Session_Start handles these exceptions itself.
		/// </summary>
		LicenseContext ILicenseProvider.CreateContext()
		{
			try
			{
				return CreateLicenseContext();
			}
			catch
			{
			}

			return null;
		}

		/// <summary>
		/// Double-checked locking: the outer test skips the lock once a context exists, and the
		/// inner test stops two waiting threads from both validating.
		/// </summary>
		private LicenseContext CreateLicenseContext()
		{
			if (licenseContextProvider == null || licenseContextProvider.LicenseContext == null)
			{
				lock (licenseLock)
				{
					if (licenseContextProvider == null || licenseContextProvider.LicenseContext == null)
					{
						licenseContextProvider = new LicenseContextProvider(this);
					}
				}
			}

			return licenseContextProvider.LicenseContext;
		}

		/// <summary>
		/// Validates the license once in its constructor and keeps only the resulting
		/// LicenseContext; the SignedLicense is disposed right after.
		/// </summary>
		private class LicenseContextProvider
		{
			private readonly LicenseContext licenseContext;

			internal LicenseContextProvider(Global licensedComponent)
			{
				using (SignedLicense license = (SignedLicense)System.ComponentModel.LicenseManager.Validate(typeof (Global), licensedComponent))
				{
					var expirationConstraint = license.GetConstraintByType(typeof(ExpirationConstraint)) as ExpirationConstraint;

					var productValuesConstraint = license.GetConstraintByType(typeof(ProductValuesConstraint)) as ProductValuesConstraint;

					// A license without an ExpirationConstraint gets DateTime.MaxValue as its
					// date.
					licenseContext = new LicenseContext(license.Product.Name, 
														license.IssuedTo,
														expirationConstraint != null ? expirationConstraint.Date : DateTime.MaxValue, 
									                    new LicensedProductValues(productValuesConstraint), 
														license.ProductKey);
				}
			}

			internal LicenseContext LicenseContext
			{
				get { return licenseContext; }
			}
		}
	}

	/// <summary>
	/// Read-only IDictionary view of the licensed limits. Every reading member builds a fresh
	/// Hashtable with four keys, and Add, Remove, Clear and the indexer setter throw
	/// NotSupportedException.
	/// </summary>
	internal sealed class LicensedProductValues : IDictionary
	{
		private readonly int users;
		private readonly int developers;
		private readonly string serialNumber;
		private readonly int workflowSpaces;

		/// <summary>
		/// With no constraint, every limit is int.MaxValue and the serial is empty. With one, a
		/// missing count falls back to int.MaxValue and a missing "sn" to null. A non-numeric count
		/// makes int.Parse throw out of the constructor.
		/// </summary>
		internal LicensedProductValues(ProductValuesConstraint constraint)
		{
			if (constraint == null)
			{
				users = int.MaxValue;
				developers = int.MaxValue;
				serialNumber = string.Empty;
				workflowSpaces = int.MaxValue;
			}
			else
			{
				users = constraint.Contains("users") ? int.Parse(constraint["users"]) : int.MaxValue;
				developers = constraint.Contains("developers") ? int.Parse(constraint["developers"]) : int.MaxValue;
				workflowSpaces = constraint.Contains("workflowSpaces") ? int.Parse(constraint["workflowSpaces"]) : int.MaxValue;
				serialNumber = constraint.Contains("sn") ? constraint["sn"] : null;
			}
		}

		public object this[object key]
		{
			get { return ConstructDictionary()[key]; }
			set { throw new NotSupportedException(); }
		}

		public ICollection Keys
		{
			get { return ConstructDictionary().Keys; }
		}

		public ICollection Values
		{
			get { return ConstructDictionary().Values; }
		}

		public bool IsFixedSize
		{
			get { return true; }
		}

		public bool IsReadOnly
		{
			get { return true; }
		}

		public bool Contains(object key)
		{
			return ConstructDictionary().Contains(key);
		}

		public void Add(object key, object value)
		{
			throw new NotSupportedException();
		}

		public void Remove(object key)
		{
			throw new NotSupportedException();
		}

		public void Clear()
		{
			throw new NotSupportedException();
		}

		public IDictionaryEnumerator GetEnumerator()
		{
			return ConstructDictionary().GetEnumerator();
		}

		public int Count
		{
			get { return ConstructDictionary().Count; }
		}

		public bool IsSynchronized
		{
			get { return false; }
		}

		public object SyncRoot
		{
			get { return this; }
		}

		public void CopyTo(Array array, int index)
		{
			ConstructDictionary().CopyTo(array, index);
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		/// <summary>
		/// Keys match those Session_Start reads: "users", "developers", "workflowSpaces", plus
		/// "sn".
		/// </summary>
		private IDictionary ConstructDictionary()
		{
			Hashtable table = new Hashtable();

			table.Add("users", users);
			table.Add("developers", developers);
			table.Add("workflowSpaces", workflowSpaces);
			table.Add("sn", serialNumber);

			return table;
		}
	}
}
