namespace SelleZo.Sequence.Design.Web.UI.Forms.Resources
{
    using System.Globalization;
    using System.Resources;

    /// <summary>
    /// The form activity wizard's texts (Texts.resx, embedded as Texts.resources).
    /// </summary>
    internal class Texts
    {
        private static ResourceManager resourceMan;

        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new ResourceManager("Texts", typeof(Texts).Assembly);
                }
                return resourceMan;
            }
        }

        internal static CultureInfo Culture { get; set; }

        internal static string NextStepButtonTextDuplicateForm
        {
            get { return ResourceManager.GetString("NextStepButtonTextDuplicateForm", Culture); }
        }

        internal static string NextStepButtonTextModifyForm
        {
            get { return ResourceManager.GetString("NextStepButtonTextModifyForm", Culture); }
        }
    }
}
