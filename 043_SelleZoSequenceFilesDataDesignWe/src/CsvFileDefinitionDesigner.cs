/*
 * Supplies the web designer views for a CSV file definition: the designer window gets a
 * properties-editor user control and the wizard window gets a fields-editor control, both loaded
 * by path through the host's control-loader service. Any other window type gets null.
 */
namespace SelleZo.Sequence.Files.Data.Design.Web {
    using SelleZo.Sequence.ComponentModel;
    using SelleZo.Sequence.Design.Web;
    using SelleZo.Sequence.Design.Web.UI;
    using SelleZo.Sequence.Files.Data.Csv;

    public class CsvFileDefinitionDesigner : WorkflowElementWebDesigner<CsvFileDefinition> {
        public override object GetView(WebDesignerWindowType viewType) {
            if (viewType == WebDesignerWindowType.DesignerWindow) {
                var cls = Host.GetService<IControlLoaderService>();
                return cls.LoadControl("~/Web/UI/Files/Data/Csv/CsvFileDataSourcePropertiesEditor.ascx");
            }

            if (viewType == WebDesignerWindowType.WizardWindow) {
                var cls = Host.GetService<IControlLoaderService>();
                return cls.LoadControl("~/Web/UI/Files/Data/Csv/CsvFileDataSourceFieldsEditor.ascx");
            }

            return null;
        }
    }
}
