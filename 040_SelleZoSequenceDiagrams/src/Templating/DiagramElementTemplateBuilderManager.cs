/*
 * Builds a registry of diagram element templates once per process by scanning two folders, System
 * and then Custom, under a fixed virtual path. Each folder is searched recursively for a
 * TemplateInfo.config file, which is parsed into a DiagramElementTemplateBuilderInfo and stored by
 * its Id. Callers reach the registry through the Instance singleton. They either list all entries
 * or get a new builder for one Id. Files that cannot be read or fail validation are traced and
 * skipped rather than stopping the scan.
 */
namespace SelleZo.Sequence.Diagrams.Templating
{
	using System;
	using System.IO;
	using System.Linq;
	using System.Xml;
	using System.Xml.Linq;
	using System.Collections.Generic;
	using System.Web.Hosting;
using SelleZo.Sequence.Utility;
	using SelleZo.Sequence.Diagnostics;
using SelleZo.Sequence.Security;

	class DiagramElementTemplateBuilderManager
	{
		private static readonly XNamespace templateNs = "http://schemas.sellezo.com/sequence/2015/06/templates/diagrams";
		private static readonly string templatesVirtualPath = "~/Shared Resources/Components/Workflows/DiagramElementTemplates/";
		/// <summary>
		/// The static initializer runs the constructor, and so the full folder scan, once, on first
		/// use of the type. No code here reloads the dictionary afterwards, so templates added
		/// later are not seen.
		/// </summary>
		private static DiagramElementTemplateBuilderManager instance = new DiagramElementTemplateBuilderManager();

		internal static DiagramElementTemplateBuilderManager Instance
		{
			get { return instance; }
		}

		internal static string GetTemplatesDirectoryPath()
		{
			return HostingEnvironment.MapPath(templatesVirtualPath);
		}

		/// <summary>
		/// Returns null for an unknown Id. Otherwise it wraps the stored info in a new builder on
		/// every call, so callers do not share builder instances.
		/// </summary>
		internal DiagramElementTemplateBuilder GetTemplateBuilder(Guid diagramElementTemplateBuilderId)
		{
			DiagramElementTemplateBuilder builder = null;
			DiagramElementTemplateBuilderInfo builderInfo;

			if (templateBuilders.TryGetValue(diagramElementTemplateBuilderId, out builderInfo))
			{
				builder = new DiagramElementTemplateBuilder(builderInfo);
			}

			return builder;
		}

		internal IEnumerable<DiagramElementTemplateBuilderInfo> GetTemplateBuilders()
		{
			return templateBuilders.Values;
		}


		private IDictionary<Guid, DiagramElementTemplateBuilderInfo> templateBuilders;

		private DiagramElementTemplateBuilderManager()
		{
			this.Initialize();
		}

		private void Initialize()
		{
			// The scan runs inside the scope that SecurityManager.RevertToSelf returns, and that
			// scope ends when the using block disposes it.
			using (SecurityManager.RevertToSelf())
			{
				this.templateBuilders = new Dictionary<Guid, DiagramElementTemplateBuilderInfo>();

				this.EnumerateTemplates(System.Web.VirtualPathUtility.Combine(System.Web.VirtualPathUtility.AppendTrailingSlash(templatesVirtualPath), "System"), true);
				// Custom is scanned after System and entries are stored by Id with the indexer. A
				// Custom template with the same Id as a System one therefore replaces it.
				this.EnumerateTemplates(System.Web.VirtualPathUtility.Combine(System.Web.VirtualPathUtility.AppendTrailingSlash(templatesVirtualPath), "Custom"), true);
			}
		}

		private void EnumerateTemplates(string virtualPath, bool checkExists)
		{
			// Only the System and Custom roots are passed with checkExists set, because either may
			// be missing. Subfolders come from GetDirectories and are passed false.
			DirectoryInfo directoryInfo = new DirectoryInfo(HostingEnvironment.MapPath(virtualPath));

			if (checkExists && !directoryInfo.Exists)
			{
				return;
			}

			FileInfo containerFile = directoryInfo.GetFiles("TemplateInfo.config", SearchOption.TopDirectoryOnly).FirstOrDefault();
			if (containerFile != null)
			{
				using (containerFile.OpenText())
				{
					XDocument templateDocument = null;
					try
					{
						using (XmlReader reader = XmlReaderUtil.CreateSafeXmlReader(containerFile.FullName))
						{
							templateDocument = XDocument.Load(reader);
						}
					}
					catch (XmlException ex)
					{
						// A file that is not well-formed XML is traced and left out like an invalid
						// template, so the scan goes on with the other folders.
						if (DiagnosticUtility.Designtime.ShouldTraceError)
						{
							DiagnosticUtility.Designtime.TraceErrorData(ex);
						}
					}

					// A null document, from the catch above, and an invalid template both give
					// null here. Nothing is added to the dictionary in either case.
					DiagramElementTemplateBuilderInfo templateRawData = templateDocument != null ? CreateRawTemplateBuilder(templateDocument, virtualPath, directoryInfo.FullName) : null;

					if (templateRawData != null)
					{
						// Within the tree, a later config with a repeated Id overwrites the
						// earlier one instead of throwing.
						templateBuilders[templateRawData.Id] = templateRawData;
					}
				}
			}

			//
			// Recursion...
			//
			foreach (DirectoryInfo subDirectoryInfo in directoryInfo.GetDirectories())
			{
				string subDirectoryName = subDirectoryInfo.Name;

				// A subfolder whose name starts with an underscore is skipped together with
				// everything beneath it.
				if (subDirectoryName[0] != '_')
				{
					this.EnumerateTemplates(System.Web.VirtualPathUtility.Combine(System.Web.VirtualPathUtility.AppendTrailingSlash(virtualPath), subDirectoryName), false);
				}
			}
		}

		/// <summary>
		/// Reads the child elements of TemplateData by local name. Unknown elements are ignored,
		/// and when an element repeats, the last value wins. Bad Guid, integer or boolean text
		/// throws FormatException, and the catch below turns that into a null result.
		/// </summary>
		private static DiagramElementTemplateBuilderInfo CreateRawTemplateBuilder(XDocument templateDoc, string virtualPath, string physicalPath)
		{
			DiagramElementTemplateBuilderInfo retValue = null;
			try
			{
				XElement templateElement = templateDoc.Document.Root.Element(templateNs + "TemplateData");

				if (templateElement != null)
				{
					retValue = new DiagramElementTemplateBuilderInfo();
					IEnumerable<XElement> childElements = templateElement.Elements();

					foreach (var childElement in childElements)
					{
						switch (childElement.Name.LocalName)
						{
							case "ID":
								retValue.Id = XmlConvert.ToGuid(childElement.Value);
								break;

							case "Name":
								retValue.Name = childElement.Value;
								break;

							case "DiagramElementType":
								retValue.DiagramElementType = ToType(childElement.Value);
								break;

							case "DisplayName":
								retValue.DisplayName = childElement.Value;
								break;

							case "DecorationTemplatePath":
								retValue.DecorationTemplatePath = ResolveLocalPath(physicalPath, childElement.Value);
								break;

							case "ContentTemplatePath":
								retValue.ContentTemplatePath = ResolveLocalPath(physicalPath, childElement.Value);
								break;

							case "Category":
								retValue.Category = childElement.Value;
								break;

							case "StyleName":
								retValue.StyleName = childElement.Value;
								break;

							case "OverlayName":
								retValue.OverlayName = childElement.Value;
								break;

							case "Width":
								retValue.Width = XmlConvert.ToInt32(childElement.Value);
								break;

							case "Height":
								retValue.Height = XmlConvert.ToInt32(childElement.Value);
								break;

							case "OverlayImagePath":
								// This is the only path resolved against the virtual folder. For
								// example, "icon.png" in folder "~/X/System/Note" becomes
								// "~/X/System/Note/icon.png", while the other paths are joined to
								// the physical directory.
								retValue.OverlayImagePath = ResolveVirtualPath(virtualPath, childElement.Value);
								break;

							case "ToolboxImagePath":
								retValue.ToolboxImagePath = ResolveLocalPath(physicalPath, childElement.Value);
								break;

							case "Hidden":
								retValue.Hidden = ToBoolean(childElement.Value);
								break;

							default:
								break;
						}
					}
				}

				// Id and Name are the only required values. Guid.Empty, including a missing ID
				// element, rejects the template.
				if (retValue.Id == Guid.Empty)
				{
					throw new InvalidOperationException(string.Format("The Id property of template at '{0}' is required.", virtualPath));
				}

				if (string.IsNullOrEmpty(retValue.Name))
				{
					throw new InvalidOperationException(string.Format("The Name property of template at '{0}' is required.", virtualPath));
				}
			}
			catch (Exception ex)
			{
				// Parse and validation errors are traced here, and only when error tracing is
				// enabled. They are never rethrown, so one bad file does not stop the scan; the
				// bad template itself is left out.
				if (DiagnosticUtility.Designtime.ShouldTraceError)
				{
					DiagnosticUtility.Designtime.TraceErrorData(ex);
				}

				retValue = null;
			}

			return retValue;
		}

		private static string ResolveLocalPath(string basePath, string path)
		{
			if (!string.IsNullOrEmpty(path))
			{
				// Path.Combine returns path unchanged when it is already rooted, so config files
				// may also give absolute physical paths.
				return Path.Combine(basePath, path);
			}

			return null;
		}

		private static string ResolveVirtualPath(string baseVirtualPath, string virtualPath)
		{
			if (!string.IsNullOrEmpty(virtualPath))
			{
				Uri uri = new Uri(virtualPath, UriKind.RelativeOrAbsolute);
				// An absolute URI, such as an http address, is returned as written. Only relative
				// values are joined to the template's folder.
				if (!uri.IsAbsoluteUri)
				{
					return System.Web.VirtualPathUtility.Combine(System.Web.VirtualPathUtility.AppendTrailingSlash(baseVirtualPath), virtualPath);
				}

				return virtualPath;
			}

			return null;
		}

		private static Type ToType(string s)
		{
			if (string.IsNullOrEmpty(s)) { return null; }

			// This overload of Type.GetType returns null, rather than throwing, when the type
			// cannot be found.
			return Type.GetType(s);
		}

		private static bool ToBoolean(string s)
		{
			if (string.IsNullOrEmpty(s)) { return false; }

			bool result;
			// bool.TryParse accepts "true" or "false" in any case. If it fails,
			// XmlConvert.ToBoolean also accepts "1" and "0", and throws FormatException for any
			// other text.
			if (!bool.TryParse(s, out result))
			{
				result = XmlConvert.ToBoolean(s);
			}

			return result;
		}

	}

}
