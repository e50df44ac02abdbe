using System.Web.UI;
using System.Web.UI.WebControls;

namespace SelleZo.Sequence.Design.Web.UI.Extensions.Forms.Core
{
    /// <summary>
    /// Dialog options that pass their settings to VirtualPathWizard.aspx through the query string.
    /// </summary>
    public class VirtualPathWizardShowModalDialogOptions : ShowModalDialogOptions
    {
        private const string DefaultUrlKey = "defaultUrl";
        private const string BaseUrlKey = "baseUrl";
        private const string ExcludeUrlKey = "excludeUrl";
        /// <summary>
        /// This key has no property in this class.
        /// </summary>
        private const string ReturnFullRelativePathKey = "returnFullRelativePath";

        public VirtualPathWizardShowModalDialogOptions(Control owner)
            : base(owner)
        {
            // The URL and the 600x500 size are defaults, and callers may override them after
            // construction.
            Url = "~/Web/UI/Common/Pages/VirtualPathWizard.aspx";
            Center = true;
            Scrollable = true;
            Resizable = true;
            Width = Unit.Pixel(600);
            Height = Unit.Pixel(500);
        }

        /// <summary>
        /// The initial value to be selected in the tree view.
        /// <para> Possible values: </para>
        ///  
        /// <para> An absolute virtual path starting where the virtual path wizard's base url is rooted, the current appplicaiton's path portion should be not included. For example: ~/Content/someFolder/someFile.txt.</para>
        /// 
        /// <para> A relative path, relative to a form file, that uses the tilde (~) notation to assume the site root, which should be avoided. For example: ../../Content/someFolder/someFile.txt. </para>
        /// 
        /// <para> A root-relative URI, based on the virtual path of the application. (Avoid this notation, as it explicitly specifies the application path, and can cause navigation problems when moving applications) For example: /SequenceXXX.Web/Content/someFolder/someFile.txt </para>
        /// </summary>
        public string DefaultUrl
        {
            get { return QueryString[DefaultUrlKey]; }
            set
            {
                // An empty or null value removes the key, so the page sees the parameter as absent
                // and not as an empty string. The getter then returns null.
                if (!string.IsNullOrEmpty(value)) QueryString[DefaultUrlKey] = value;
                else QueryString.Remove(DefaultUrlKey);
            }
        }

        /// <summary>
        /// The root virtual path of the tree view. Only urls with starting segments that exist in this path are displayed. 
        /// </summary>
        /// <remarks>
        /// <para>Here are the possible values that this url may take:</para>
        /// <para>An absolute virtual path:</para>
        /// ~/Content
        ///  
        /// <para>A relative path (to the assembly SelleZo.Sequence.Design.Web.UI):</para>
        /// ../../../../Content
        /// 
        /// <para>A root-relative URI, based on the virtual path of the application.</para>
        /// This notation explicitly specifies the application path, and can cause navigation problems when moving applications.
        /// /SequenceXXX.Web/Content
        /// </remarks>
        /// <value>The virtual path of the folder that is rooted in the tree view.</value>
        public string BaseUrl
        {
            get { return QueryString[BaseUrlKey]; }
            set
            {
                // Same rule as DefaultUrl: an empty or null value removes the key.
                if (!string.IsNullOrEmpty(value)) QueryString[BaseUrlKey] = value;
                else QueryString.Remove(BaseUrlKey);
            }
        }

        /// <summary>
        /// A relative url for an elements that are excluded. 
        /// </summary>
        /// <remarks>
        /// <para>It should be in a form of a relative path (to the base url) of a folder, a partial relative path that ends with a folder.</para>
        /// <para> The server validates that path, therefore it must end with a folder. If the resulting path is not correct a code base error is returned.</para>
        /// <para> You can have multuple statements separated with the '|' char eg.:</para> 
        /// <para> {absolute_path}&amp;excludeUrl=Bar/|Foo/</para>
        /// <para> {relative_url}&amp;excludeUrl=Bar/|Foo/</para> 
        /// <para> {root-relative URI}&amp;excludeUrl=Bar/|Foo/</para> 
        /// </remarks>
        /// <value>The relative url.</value>
        public string ExcludeUrl
        {
            get { return QueryString[ExcludeUrlKey]; }
            set
            {
                // The value is passed as-is. Multiple entries separated by '|' are split by the
                // wizard page, not here.
                if (!string.IsNullOrEmpty(value)) QueryString[ExcludeUrlKey] = value;
                else QueryString.Remove(ExcludeUrlKey);
            }
        }
    }
}
