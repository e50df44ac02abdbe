using System.Configuration;
using System.Web;

namespace SelleZo.Sequence.Client.Web.Utils
{
	/// <summary>
	/// The shared resources and theme folders the explorer's views take their images, scripts and
	/// styles from, and the explorer's dialog pages in the "_layouts/" folder.
	/// </summary>
	public static partial class PathUtil
	{
		private const string SharedResourcesDirectory = "Shared Resources/";

		/// <summary>
		/// The application's "Shared Resources/" folder with a trailing slash; a host that serves
		/// the explorer under another application path names it in the request's "SequenceAppPath"
		/// item. "/Shared Resources/" outside a request.
		/// </summary>
		public static string SharedResourcesPath
		{
			get
			{
				HttpContext context = HttpContext.Current;
				if (context == null)
					return "/" + SharedResourcesDirectory;

				object appPath = context.Items["SequenceAppPath"];
				if (appPath != null && appPath.ToString() != "/")
					return VirtualPathUtility.AppendTrailingSlash(appPath.ToString()) + SharedResourcesDirectory;

				return VirtualPathUtility.ToAbsolute("~/" + SharedResourcesDirectory);
			}
		}

		/// <summary>
		/// The folder SharedResourcesPath maps to on disk, with a trailing separator; the
		/// application base folder's "Shared Resources" outside a request.
		/// </summary>
		public static string SharedResourcesPhysicalPath
		{
			get
			{
				HttpContext context = HttpContext.Current;
				string path = context != null
					? context.Server.MapPath(SharedResourcesPath)
					: System.IO.Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, SharedResourcesDirectory.TrimEnd('/'));
				return path.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()) ? path : path + System.IO.Path.DirectorySeparatorChar;
			}
		}

		/// <summary>
		/// The folder of the theme the "SelleZo.Sequence.Flowtime.Theme" setting names ("Cora"
		/// when unset), with a trailing slash.
		/// </summary>
		public static string ThemePath
		{
			get
			{
				string theme = ConfigurationManager.AppSettings["SelleZo.Sequence.Flowtime.Theme"];
				if (string.IsNullOrEmpty(theme))
					theme = "Cora";

				return SharedResourcesPath + "Themes/" + theme + "/";
			}
		}

		/// <summary>
		/// The page that shows one explorer view in a dialog ("view" names it).
		/// </summary>
		public static string RuntimeDialogUrl
		{
			get { return LayoutsVirtualPath + "RuntimeDialog.aspx"; }
		}

		public static string SubFormUrl
		{
			get { return LayoutsVirtualPath + "SubForm.aspx"; }
		}

		public static string ShowMessageAttachmentUrl
		{
			get { return LayoutsVirtualPath + "ShowMessageAttachment.aspx"; }
		}

		public static string WorkflowSharingUrl
		{
			get { return LayoutsVirtualPath + "WorkflowSharing.aspx"; }
		}

		public static string ShowCommentsUrl
		{
			get { return LayoutsVirtualPath + "ShowComments.aspx"; }
		}

		public static string ShowQuestionstUrl
		{
			get { return LayoutsVirtualPath + "ShowQuestions.aspx"; }
		}

		public static string TraceUrl
		{
			get { return LayoutsVirtualPath + "ProcessWall.aspx"; }
		}
	}
}
