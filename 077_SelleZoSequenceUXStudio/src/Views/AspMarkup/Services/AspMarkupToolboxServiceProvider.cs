/*
 * Registers four toolbox services under fixed ids, each built from a hosted config file, and picks
 * one of them for a designer host. RegisterServices must run before any lookup, because
 * GetToolboxService only reads the registry. The id starts from the options' ToolboxId when the
 * advanced interface is enabled and otherwise falls back to the basic id. For any compatibility
 * level other than V7, the level name is then appended.
 */
using System.ComponentModel.Design;
using SelleZo.Sequence.Design.Web.UI.Shell;
using SelleZo.Sequence.Forms.Design;
using SelleZo.Sequence.Forms.Design.Services;

namespace SelleZo.Sequence.UXStudio.Views.AspMarkup.Services
{
    public class AspMarkupToolboxServiceProvider : IToolboxServiceProvider
    {
        /// <summary>
        /// The V8 ids end in "V8" because GetToolboxService appends the level name to the base id;
        /// the ids without a suffix serve V7.
        /// </summary>
        static internal void RegisterServices()
        {
            // Adding Toolbox component to ToolboxService registry
            ToolboxService.RegisterToolboxService(
                 "Sequence.AspMarkupFormDesigner",
                 ToolboxService.Create(
                 new HttpHostedFormToolboxItemProvider("~/Web/UI/UXStudio/Views/AspMarkup/Config/Toolbox.config")));


            ToolboxService.RegisterToolboxService(
                 "Sequence.AspMarkupFormDesigner.Basic",
                 ToolboxService.Create(
                 new HttpHostedFormToolboxItemProvider("~/Web/UI/UXStudio/Views/AspMarkup/Config/Toolbox.Basic.config")));


            // Adding Toolbox component to ToolboxService registry for V8
            ToolboxService.RegisterToolboxService(
                 "Sequence.AspMarkupFormDesignerV8",
                 ToolboxService.Create(
                 new HttpHostedFormToolboxItemProvider("~/Web/UI/UXStudio/Views/AspMarkup/Config/Toolbox.V8.config")));


            ToolboxService.RegisterToolboxService(
                 "Sequence.AspMarkupFormDesigner.BasicV8",
                 ToolboxService.Create(
                 new HttpHostedFormToolboxItemProvider("~/Web/UI/UXStudio/Views/AspMarkup/Config/Toolbox.Basic.V8.config")));
        }

        #region IToolboxServiceProvider Members

        public ToolboxService GetToolboxService(IDesignerHost designerHost)
        {
            string toolboxId = null;
            if (designerHost != null)
            {
                var designerOptions = designerHost.GetService(typeof(IFormDesignerOptionService)) as IFormDesignerOptionService;
                if (designerOptions != null && designerOptions.Options != null && designerOptions.Options.UseAdvancedUserInterface)
                {
                    toolboxId = designerOptions.Options.ToolboxId;
                }

                // Also covers an advanced interface whose ToolboxId is null, as well as a missing
                // options service.
                if (toolboxId == null)
                {
                    toolboxId = FormDesignerOptions.BasicToolboxId;
                }

                var environmentSettings = designerHost.GetService(typeof(IFormDesignerEnvironmentSettings)) as IFormDesignerEnvironmentSettings;
                if (environmentSettings != null && environmentSettings.CompatibilityLevel != Forms.Core.FormViewTemplateCompatibilityLevel.V7)
                {
                    // For example, an id X at level V8 becomes XV8, while V7 leaves the id
                    // unchanged.
                    toolboxId += environmentSettings.CompatibilityLevel.ToString();
                }
            }

            // Reached with a null id only when designerHost is null, so a null host gets the basic
            // toolbox.
            if (toolboxId == null)
            {
                toolboxId = FormDesignerOptions.BasicToolboxId;
            }

            return GetToolboxService(designerHost, toolboxId);
        }

        public ToolboxService GetToolboxService(IDesignerHost designerHost, string toolboxId)
        {
            // Ignores designerHost and returns whatever the registry holds for toolboxId.
            return ToolboxService.GetRegisteredToolboxService(toolboxId);
        }

        #endregion
    }
}
