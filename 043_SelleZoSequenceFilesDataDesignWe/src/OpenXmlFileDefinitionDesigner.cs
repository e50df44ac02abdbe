/*
 * Supplies the web designer views for an OpenXml file definition, loading each user control by
 * path through the host's control-loader service. The designer window gets the properties editor,
 * the wizard window gets the fields editor, and every other window type returns null.
 */
namespace SelleZo.Sequence.Files.Data.Design.Web {
    using SelleZo.Sequence.ComponentModel;
    using SelleZo.Sequence.Design.Web;
    using SelleZo.Sequence.Design.Web.UI;
    using SelleZo.Sequence.Files.Data.OpenXml;
    
    public class OpenXmlFileDefinitionDesigner : WorkflowElementWebDesigner<OpenXmlFileDefinition> {
        public override object GetView(WebDesignerWindowType viewType) {
            if (viewType == WebDesignerWindowType.DesignerWindow) {
                var cls = Host.GetService<IControlLoaderService>();
                return cls.LoadControl("~/Web/UI/Files/Data/OpenXml/OpenXmlFileDataSourcePropertiesEditor.ascx");
            }

            if (viewType == WebDesignerWindowType.WizardWindow) {
                var cls = Host.GetService<IControlLoaderService>();
                return cls.LoadControl("~/Web/UI/Files/Data/OpenXml/OpenXmlFileDataSourceFieldsEditor.ascx");
            }

            return null;
        }
    }
}
