using System.Globalization;
using System.Resources;

namespace SelleZo.Sequence.Forms.Design
{
    /// <summary>
    /// The strings of this assembly (SelleZo.Sequence.Forms.Design.Rs.resx).
    /// </summary>
    internal static class Rs
    {
        private static ResourceManager resourceManager;

        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceManager == null)
                {
                    resourceManager = new ResourceManager("SelleZo.Sequence.Forms.Design.Rs", typeof(Rs).Assembly);
                }
                return resourceManager;
            }
        }

        internal static CultureInfo Culture
        {
            get;
            set;
        }

        /// <summary>
        /// The type name of the editor of a user control's virtual path.
        /// </summary>
        internal static string VirtualPathWebUITypeEditor
        {
            get { return ResourceManager.GetString("VirtualPathWebUITypeEditor", Culture); }
        }
    }
}
