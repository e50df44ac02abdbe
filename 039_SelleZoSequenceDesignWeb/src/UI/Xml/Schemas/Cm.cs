/*
 * Holds the shared attribute instances that the schema type descriptors attach to their rows: two
 * property grid categories and one refresh hint. Each is created once as a static field and handed
 * out through read-only accessors, so every descriptor reuses the same objects.
 */
namespace SelleZo.Sequence.Design.Web.UI.Xml.Schemas
{
    using SelleZo.Sequence.ComponentModel;
    using SelleZo.Sequence.Design;
    using System.ComponentModel;

    internal sealed class Cm
    {
        /// <summary>
        /// The category text comes from a resource key, and the resource manager is passed as a
        /// delegate rather than as an instance.
        /// </summary>
        static RsCategoryAttribute generalCategory = new
                RsCategoryAttribute("XsdEditorPropertyGridGeneralCategory", () => DesignRs.ResourceManager);
        static RsCategoryAttribute propertiesCategory = new
                RsCategoryAttribute("XsdEditorPropertyGridPropertiesCategory", () => DesignRs.ResourceManager);

        /// <summary>
        /// RefreshProperties.All makes the grid query and redraw every row after the tagged
        /// property changes.
        /// </summary>
        static RefreshPropertiesAttribute refreshPropertiesAll =
                new RefreshPropertiesAttribute(RefreshProperties.All);

        internal static RsCategoryAttribute GeneralCategory
        {
            get { return generalCategory; }
        }
        internal static RsCategoryAttribute PropertiesCategory
        {
            get { return propertiesCategory; }
        }
        internal static RefreshPropertiesAttribute RefreshPropertiesAll
        {
            get { return refreshPropertiesAll; }
        }
    }
}
