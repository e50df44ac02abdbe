/*
 * Holds the settings for opening a browser window from a server control: the target URL, a query
 * string collection, size and position, and a set of chrome and behaviour flags. It only stores
 * values and builds no script itself. The query string is parsed once at construction and the
 * owner control is fixed then too. Most flags start true, and setting Left or Top also changes
 * Center.
 */
using System.Collections.Specialized;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace SelleZo.Sequence.Design.Web.UI
{
	public class OpenWindowOptions : WindowOptions
	{
		private string url;
		private string clientUrlModifier;

		public override string Url
		{
			get { return url; }
			set { url = value; }
		}

		public string ClientUrlModifier
		{
			get { return clientUrlModifier; }
			set { clientUrlModifier = value; }
		}

		/// <summary>
		/// Returns the collection itself, with no setter, so callers add parameters by changing its
		/// contents.
		/// </summary>
		public override NameValueCollection QueryString
		{
			get { return queryString; }
		}

		private NameValueCollection queryString;
		private bool cancelPostBack;
		private string name;
		private OpenWindowTarget target;
		private Unit width;
		private string widthScript;
		private Unit height;
		private string heightScript;
		private Unit left;
		private Unit top;
		private bool resizable;
		private bool channelMode;
		private bool fullScreen;
		/// <summary>
		/// Center, Scrollable, the Show flags, CopyHistory and Replace all start true and must be
		/// switched off explicitly; Resizable, ChannelMode and FullScreen start false.
		/// </summary>
		private bool center = true;
		private bool scrollable = true;
		private bool showStatusBar = true;
		private bool showTitleBar = true;
		private bool showDirectories = true;
		private bool showLocation = true;
		private bool showMenuBar = true;
		private bool showToolBar = true;
		private bool copyHistory = true;
		private bool replace = true;
		private Control owner;

		/// <summary>
		/// Both start true and are internal, so only code in this assembly can change them.
		/// </summary>
		private bool usingModalOpener = true;
		private bool isModal = true;

		public OpenWindowOptions(Control owner)
			: this(owner, string.Empty)
		{
		}

		/// <summary>
		/// Lets callers in this assembly seed the collection from an existing query string; the
		/// public constructor passes an empty string, which gives an empty collection.
		/// </summary>
		internal OpenWindowOptions(Control owner, string query)
		{
			this.owner = owner;
			// ParseQueryString drops a leading '?', so a value such as Request.Url.Query can be
			// passed as is.
			this.queryString = HttpUtility.ParseQueryString(query);
		}

		public bool CancelPostBack
		{
			get { return cancelPostBack; }
			set { cancelPostBack = value; }
		}

		public string Name
		{
			get { return name; }
			set { name = value; }
		}

		public OpenWindowTarget Target
		{
			get { return target; }
			set { target = value; }
		}

		public Unit Width
		{
			get { return width; }
			set { width = value; }
		}

		public string WidthScript
		{
			get { return widthScript; }
			set { widthScript = value; }
		}

		public Unit Height
		{
			get { return height; }
			set { height = value; }
		}

		public string HeightScript
		{
			get { return heightScript; }
			set { heightScript = value; }
		}

		/// <summary>
		/// Setting Left or Top also sets Center: it is false for any non-empty value and true for
		/// Unit.Empty. If both are set, the one set last decides.
		/// </summary>
		public Unit Left
		{
			get { return left; }
			set { left = value; Center = left == Unit.Empty; }
		}

		public Unit Top
		{
			get { return top; }
			set { top = value; Center = top == Unit.Empty; }
		}

		public bool Center
		{
			get { return center; }
			set { center = value; }
		}

		public bool Resizable
		{
			get { return resizable; }
			set { resizable = value; }
		}

		public bool Scrollable
		{
			get { return scrollable; }
			set { scrollable = value; }
		}

		public bool ShowStatusBar
		{
			get { return showStatusBar; }
			set { showStatusBar = value; }
		}

		public bool ShowTitleBar
		{
			get { return showTitleBar; }
			set { showTitleBar = value; }
		}

		public bool ChannelMode
		{
			get { return channelMode; }
			set { channelMode = value; }
		}

		public bool ShowDirectories
		{
			get { return showDirectories; }
			set { showDirectories = value; }
		}

		public bool FullScreen
		{
			get { return fullScreen; }
			set { fullScreen = value; }
		}

		public bool ShowLocation
		{
			get { return showLocation; }
			set { showLocation = value; }
		}

		public bool ShowMenuBar
		{
			get { return showMenuBar; }
			set { showMenuBar = value; }
		}

		public bool ShowToolBar
		{
			get { return showToolBar; }
			set { showToolBar = value; }
		}

		public bool CopyHistory
		{
			get { return copyHistory; }
			set { copyHistory = value; }
		}

		public bool Replace
		{
			get { return replace; }
			set { replace = value; }
		}

		/// <summary>
		/// Read-only and set once by the constructor.
		/// </summary>
		internal override Control Owner
		{
			get { return owner; }
		}

		internal bool UsingModalOpener
		{
			get { return usingModalOpener; }
			set { usingModalOpener = value; }
		}

		internal bool IsModal
		{
			get { return isModal; }
			set { isModal = value; }
		}
	}
}
