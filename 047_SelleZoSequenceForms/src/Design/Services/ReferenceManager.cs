/*
 * Resolves tag prefixes, tag names and types for form controls from three lists of register
 * directives: a built-in "asp" entry for System.Web.UI.WebControls, the directives declared in the
 * edited document, and tag prefixes from the system.web/pages controls section of the
 * configuration. Each list is built on first read and cached; SetDocument drops the document and
 * configuration lists, OnDocumentDirectivesChanged only the document list. Lookups walk
 * AllDirectives in default, document, configuration order and take the first match. Register
 * directives written out as strings or HTML cover configuration and document entries, never the
 * built-in default.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.IO;
using System.Linq;
using System.Web.Configuration;
using System.Web.UI;
using System.Web.UI.Design;

namespace SelleZo.Sequence.Forms.Design.Services
{
	internal sealed class ReferenceManager : WebFormsReferenceManager, IWebFormReferenceManager, IUserControlTypeResolutionService
	{
		private IServiceProvider serviceProvider;
		private IFormDocument document;
		/// <summary>
		/// Cached HTML of the configuration and document directives; null means it is rebuilt on
		/// next request.
		/// </summary>
		private string registerDirectivesHtml;
		private ITypeResolutionService typeResolutionService;
		private List<RegisterDirective> configDirectives;
		private List<RegisterDirective> defaultDirectives;
		private List<RegisterDirective> documentDirectives;

		internal ReferenceManager(IServiceProvider serviceProvider)
		{
			this.serviceProvider = serviceProvider;

			typeResolutionService = (ITypeResolutionService)serviceProvider.GetService(
				typeof(ITypeResolutionService));

			registerDirectivesHtml = null;
		}

		internal IEnumerable<RegisterDirective> AllDirectives
		{
			get
			{
				foreach (var directive in DefaultDirectives)
				{
					yield return directive;
				}

				foreach (var directive in DocumentDirectives)
				{
					yield return directive;
				}

				foreach (var directive in ConfigDirectives)
				{
					yield return directive;
				}
			}
		}

		private IList<RegisterDirective> ConfigDirectives
		{
			get
			{
				// The empty list is assigned before UpdateConfigDirectives runs, so that method's
				// own reads of ConfigDirectives reach the field instead of starting another build.
				if (configDirectives == null)
				{
					configDirectives = new List<RegisterDirective>();

					UpdateConfigDirectives();
				}

				return configDirectives;
			}
		}

		private IList<RegisterDirective> DefaultDirectives
		{
			get
			{
				if (defaultDirectives == null)
				{
					defaultDirectives = new List<RegisterDirective>();

					UpdateDefaultDirectives();
				}

				return defaultDirectives;
			}
		}

		private IList<RegisterDirective> DocumentDirectives
		{
			get
			{
				if (documentDirectives == null)
				{
					documentDirectives = new List<RegisterDirective>();

					UpdateDocumentDirectives();
				}

				return documentDirectives;
			}
		}

		/// <summary>
		/// Yields one GetHtml string per directive, configuration entries before document ones; the
		/// default asp entry is left out.
		/// </summary>
		public override ICollection GetRegisterDirectives()
		{
			var directives = new List<string>();

			foreach (var registerDirective in ConfigDirectives)
			{
				directives.Add(registerDirective.GetHtml());
			}

			foreach (var registerDirective in DocumentDirectives)
			{
				directives.Add(registerDirective.GetHtml());
			}

			return directives;
		}

		/// <summary>
		/// Matches only custom-control directives whose namespace and full assembly name equal the
		/// type's, ignoring case; a System.Web.UI.WebControls type from the same System.Web
		/// assembly identity as the default entry gets "asp".
		/// </summary>
		public override string GetTagPrefix(Type objectType)
		{
			if (objectType != null)
			{
				var controlNamespace = objectType.Namespace;
				var controlAssembly = objectType.Assembly.FullName;

				foreach (var directive in AllDirectives)
				{
					if (directive.IsCustomControl &&
						String.Compare(directive.Namespace, controlNamespace, StringComparison.OrdinalIgnoreCase) == 0 &&
						String.Compare(directive.Assembly, controlAssembly, StringComparison.OrdinalIgnoreCase) == 0)
					{
						return directive.TagPrefix;
					}
				}
			}

			return null;
		}

		/// <summary>
		/// For the first directive with this prefix that is a user control, returns
		/// typeof(UserControl) without checking the tag name. For a custom-control directive it
		/// builds Namespace.TagName, appends the assembly if set, and asks the type resolution
		/// service; prefix "asp" with tag "Button" gives "System.Web.UI.WebControls.Button,
		/// System.Web, ..." from the default entry. A failed resolution moves on to later
		/// directives with the same prefix.
		/// </summary>
		public override Type GetType(string tagPrefix, string tagName)
		{
			if (!string.IsNullOrEmpty(tagPrefix) && !string.IsNullOrEmpty(tagName))
			{
				foreach (var directive in AllDirectives)
				{
					if (string.Compare(directive.TagPrefix, tagPrefix, StringComparison.OrdinalIgnoreCase) == 0)
					{
						if (directive.IsUserControl)
						{
							return typeof(UserControl);
						}
						else if (directive.IsCustomControl)
						{
							var typeName = directive.Namespace;
							if (!string.IsNullOrEmpty(typeName))
							{
								typeName += ".";
							}

							typeName += tagName;

							if (!string.IsNullOrEmpty(directive.Assembly))
							{
								typeName = String.Format("{0}, {1}", typeName, directive.Assembly);
							}

							var result = typeResolutionService.GetType(typeName, false);
							if (result != null)
							{
								return result;
							}
						}
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Prefix and tag name must both match, ignoring case, on a user-control directive; its Src
		/// path is returned.
		/// </summary>
		public override string GetUserControlPath(string tagPrefix, string tagName)
		{
			if (!string.IsNullOrEmpty(tagPrefix) && !string.IsNullOrEmpty(tagName))
			{
				foreach (var directive in AllDirectives)
				{
					if (string.Compare(directive.TagPrefix, tagPrefix, StringComparison.OrdinalIgnoreCase) == 0 &&
						string.Compare(directive.TagName, tagName, StringComparison.OrdinalIgnoreCase) == 0 &&
						directive.IsUserControl)
					{
						return directive.Src;
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Adds no directive; for Control subclasses it reports an existing prefix through
		/// GetTagPrefix, and null for any other type.
		/// </summary>
		public override string RegisterTagPrefix(Type objectType)
		{
			if (objectType != null && objectType.IsSubclassOf(typeof(Control)))
			{
				return GetTagPrefix(objectType);
			}

			return null;
		}

		/// <summary>
		/// Keeps the fixed default list, and clears the cached HTML and the other two lists so they
		/// are rebuilt for the new document on next read.
		/// </summary>
		internal void SetDocument(IFormDocument document)
		{
			this.document = document;
			registerDirectivesHtml = null;

			configDirectives = null;
			documentDirectives = null;
		}

		/// <summary>
		/// Cached until the next SetDocument or document directive change; default directives are not written.
		/// </summary>
		internal string GetRegisterDirectivesHtml()
		{
			if (registerDirectivesHtml == null)
			{
				StringWriter writer = new StringWriter();

				foreach (var registerDirective in ConfigDirectives)
				{
					registerDirective.WriteHtml(writer);
				}

				foreach (var registerDirective in DocumentDirectives)
				{
					registerDirective.WriteHtml(writer);
				}

				registerDirectivesHtml = writer.ToString();
			}

			return registerDirectivesHtml;
		}

		internal void OnDocumentDirectivesChanged()
		{
			registerDirectivesHtml = null;

			if (documentDirectives != null)
			{
				documentDirectives.Clear();
				documentDirectives = null;
			}
		}

		/// <summary>
		/// Prefers the pages section from the IWebApplication's web configuration; if that service
		/// is missing, throws or yields no section, it falls back to WebConfigurationManager. An
		/// exception leaves whatever was added before it.
		/// </summary>
		private void UpdateConfigDirectives()
		{
			configDirectives.Clear();

			try
			{
				PagesSection pagesSection = null;

				var webApplication = (IWebApplication)serviceProvider.GetService(typeof(IWebApplication));
				if (webApplication != null)
				{
					try
					{
						var configuration = webApplication.OpenWebConfiguration(false);
						if (configuration != null)
						{
							pagesSection = (PagesSection)configuration.GetSection("system.web/pages");
						}
					}
					catch (Exception)
					{
					}
				}

				if (pagesSection == null)
				{
					pagesSection = (PagesSection)WebConfigurationManager.GetSection("system.web/pages");
				}

				if (pagesSection != null)
				{
					foreach (TagPrefixInfo tagPrefixInfo in pagesSection.Controls)
					{
						ConfigDirectives.Add(new RegisterDirective(
							tagPrefixInfo.Assembly,
							tagPrefixInfo.Namespace,
							tagPrefixInfo.TagPrefix,
							tagPrefixInfo.TagName,
							tagPrefixInfo.Source));
					}
				}
			}
			catch
			{ }
		}

		private void UpdateDefaultDirectives()
		{
			defaultDirectives.Clear();

			defaultDirectives.Add(new RegisterDirective(
				"System.Web, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a",
				"System.Web.UI.WebControls",
				"asp",
				null,
				null));
		}

		/// <summary>
		/// Copies the Assembly, Namespace, TagPrefix, TagName and Src attributes of each register
		/// directive in the document; with no document the list stays empty.
		/// </summary>
		private void UpdateDocumentDirectives()
		{
			documentDirectives.Clear();

			if (document != null)
			{
				var registerDirectives = document.RegisterDirectives.ToList();
				foreach (var registerDirective in registerDirectives)
				{
					documentDirectives.Add(new RegisterDirective(
						registerDirective.GetAttribute("Assembly"),
						registerDirective.GetAttribute("Namespace"),
						registerDirective.GetAttribute("TagPrefix"),
						registerDirective.GetAttribute("TagName"),
						registerDirective.GetAttribute("Src")));
				}
			}
		}

		#region IWebFormReferenceManager Members

		Type IWebFormReferenceManager.GetObjectType(string tagPrefix, string typeName)
		{
			return GetType(tagPrefix, typeName);
		}

		string IWebFormReferenceManager.GetRegisterDirectives()
		{
			return GetRegisterDirectivesHtml();
		}

		string IWebFormReferenceManager.GetTagPrefix(Type objectType)
		{
			return GetTagPrefix(objectType);
		}

		#endregion
	}
}
