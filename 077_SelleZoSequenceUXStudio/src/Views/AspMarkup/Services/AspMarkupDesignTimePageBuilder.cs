/*
 * Builds the design-time page through the base builder, then adds a skin manager control chosen by
 * the designer's compatibility level: the V8 manager for V8 and the V7 manager for every other
 * level. When the host offers no IFormDesignerEnvironmentSettings service, the base page is
 * returned with no skin manager.
 */
using System.ComponentModel.Design;
using System.Web.UI;
using SelleZo.Sequence.Forms.Core;
using SelleZo.Sequence.Forms.Design;

namespace SelleZo.Sequence.UXStudio.Views.AspMarkup.Services
{
    internal sealed partial class AspMarkupDesignTimePageBuilder : DesignTimePageBuilder
    {
        internal AspMarkupDesignTimePageBuilder()
        {
        }
        
        public override Page BuildPage(IDesignerHost designerHost)
        {
            Page page = base.BuildPage(designerHost);

            var designerEnvironmentSettings = (IFormDesignerEnvironmentSettings) designerHost.GetService(typeof(IFormDesignerEnvironmentSettings));
            if (designerEnvironmentSettings != null)
            {
                if (designerEnvironmentSettings.CompatibilityLevel == FormViewTemplateCompatibilityLevel.V8)
                {
                    var designTimeSkinManager = new DesignTimeSkinManagerV8(page);
                    // The manager is added after the base page is fully built, so it is appended
                    // last to page.Controls.
                    page.Controls.Add(designTimeSkinManager);
                }
				else
				{
					var designTimeSkinManager = new DesignTimeSkinManagerV7(page);
					page.Controls.Add(designTimeSkinManager);
				}
			}

            return page;
        }
    }
}
