/*
 * Supplies the dashboard designer's views. Only the designer window type gets a view, a user
 * control loaded from a fixed path through the host's control loader service; every other window
 * type gets null.
 */
namespace SelleZo.Sequence.Analytics.Design
{
    using ComponentModel;
    using Sequence.Design.Web;

    public class DashboardWebDesigner : WebDesigner<Dashboard>
    {
        public override object GetView(WebDesignerWindowType viewType)
        {
            switch (viewType)
            {
                case WebDesignerWindowType.DesignerWindow:
                    return Host.GetService<IControlLoaderService>().LoadControl(
                        @"~/Web/UI/Analytics/DashboardDefinitionWindowView.ascx");
            }

            return null;
        }
    }
}
