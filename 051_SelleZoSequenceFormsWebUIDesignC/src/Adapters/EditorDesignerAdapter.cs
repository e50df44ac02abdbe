/*
 * Supplies the form designer with an adapter for the rich-text editor that trims its property grid
 * heavily. The provider builds one adapter per control, passing the parent region through and
 * ignoring the designer host. Beyond its base, the adapter has two filters. One hides toolbar,
 * dialog, file manager, content filtering, import/export, localization and event-handler settings;
 * the other marks font and color settings as basic.
 */
using System.ComponentModel.Design;
using System.Web.UI;

using SelleZo.Sequence.Extensions;
using SelleZo.Sequence.Forms.Design;

namespace SelleZo.Sequence.Forms.Web.UI.Design.Controls.Adapters
{
    /// <summary>
    /// The provider holds no state, so one instance can serve any number of editor controls.
    /// </summary>
    public class EditorDesignerAdapterProvider : FormElementDesignerProvider
    {
        public EditorDesignerAdapterProvider()
            : base()
        {

        }

        public override FormElementDesigner CreateFormElementDesigner(IDesignerHost designerHost, Control control, IFormElement element, DesignerRegionAdapter parentRegionAdapter)
        {
            return new EditorDesignerAdapter(control, element, parentRegionAdapter);
        }
    }

    /// <summary>
    /// Designer adapter for Telerik RadEditor.
    /// </summary>
    public class EditorDesignerAdapter : Rad.Web.Design.Adapters.RadEditorDesignerAdapter
    {

        public EditorDesignerAdapter(Control control, IFormElement element, DesignerRegionAdapter regionAdapter) : 
            base(control, element, regionAdapter)
        { 
            
        }

        /// <summary>
        /// The base filter runs first and these hides apply to what remains, so the grid shows only
        /// what both levels let through.
        /// </summary>
        protected override void FilterProperties(System.Collections.IDictionary properties)
        {
            base.FilterProperties(properties);

            HideProperty("EditModes", properties);
            HideProperty("ContentFilters", properties);
            HideProperty("AllowScripts", properties);
            HideProperty("ToolAdapter", properties);
            HideProperty("ExternalDialogsPath", properties);
            HideProperty("EditorContentAreaMode", properties);
            HideProperty("EnableComments", properties);
            HideProperty("ToolsFile", properties);
            HideProperty("ContnetAreaCssFile", properties);
            HideProperty("ContextMenus", properties);
            HideProperty("CssClasses", properties);
            HideProperty("Snippets", properties);
            HideProperty("Tools", properties);
            HideProperty("TableLayoutCssFile", properties);
            HideProperty("ToolbarMode", properties);
            HideProperty("HeaderToolsToolAdapter", properties);
            // Raw HTML and the image, document, flash and media manager settings are hidden as
            // well, so content and file handling cannot be configured from the grid.
            HideProperty("Html", properties);
            HideProperty("ImageManager", properties);
            HideProperty("DocumentManager", properties);
            HideProperty("FlashManager", properties);
            HideProperty("SilverlightManager", properties);
            HideProperty("MediaManager", properties);
            HideProperty("TemplateManager", properties);
            HideProperty("SpellCheckSettings", properties);
            HideProperty("TrackChangesSettings", properties);
            HideProperty("DialogDefinitions", properties);
            HideProperty("StripFormattingOnPaste", properties);
            HideProperty("StripFormattingOptions", properties);
            HideProperty("ContentAreaSettings", properties);
            HideProperty("DialogHandlerUrl", properties);
            HideProperty("DialogsCssFile", properties);
            HideProperty("DialogsScriptFile", properties);
            HideProperty("ContentFilters", properties);
            // Event-handler entries are hidden too, which keeps server event wiring out of the
            // grid.
            HideProperty("EditorExportContentEventHandler", properties);
            HideProperty("EditorImportContentEventHandler", properties);
            HideProperty("OnImportContent", properties);
            HideProperty("EditorDialogEventHandler", properties);
            HideProperty("OnFileUpload", properties);
            HideProperty("ExportSettings", properties);
            HideProperty("ImportSettings", properties);
            HideProperty("DialogOpener", properties);
            HideProperty("HeaderTools", properties);
            HideProperty("Modules", properties);
            HideProperty("Colors", properties);
            HideProperty("FontSizes", properties);
            HideProperty("FontNames", properties);
            HideProperty("FormatSets", properties);
            HideProperty("Links", properties);
            HideProperty("Paragraphs", properties);
            HideProperty("RealFontSizes", properties);
            HideProperty("Symbols", properties);
            HideProperty("ImageManager", properties);
            HideProperty("AnimationSettings", properties);
            HideProperty("DocumentImporter", properties);
            HideProperty("Localization", properties);
            HideProperty("Languages", properties);
        }

        /// <summary>
        /// After the base marks its basics, these five names are added so appearance settings stay
        /// in the simplified view.
        /// </summary>
        protected override void FilterBasicProperties(System.Collections.IDictionary properties)
        {
            base.FilterBasicProperties(properties);

            MarkAsBasicUIProperty("Font", properties);
            MarkAsBasicUIProperty("BackColor", properties);
            MarkAsBasicUIProperty("ForeColor", properties);
            MarkAsBasicUIProperty("BorderColor", properties);
            MarkAsBasicUIProperty("BroderStyle", properties);
        }
    }
}
