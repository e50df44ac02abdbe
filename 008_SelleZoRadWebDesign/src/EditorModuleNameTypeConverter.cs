/*
 * Supplies a fixed list of five module names as drop-down choices for a string property. Because
 * it derives from StringConverter and does not mark the list exclusive, a value typed by hand is
 * still accepted.
 */
using System.ComponentModel;

namespace SelleZo.Rad.Web.Design
{
    public class EditorModuleNameTypeConverter : StringConverter
    {
        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            return new StandardValuesCollection(
                new string[]{
                    "RadEditorStatistics",
                    "RadEditorDomInspector",
                    "RadEditorNodeInspector",
                    "RadEditorHtmlInspector",
                    "RadEditorTrackChangesInfo"
                }
                );
        }

        /// <summary>
        /// Returning true makes the property grid ask GetStandardValues and show the list as a
        /// drop-down; with false the property is edited as plain text.
        /// </summary>
        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }
    }
}
