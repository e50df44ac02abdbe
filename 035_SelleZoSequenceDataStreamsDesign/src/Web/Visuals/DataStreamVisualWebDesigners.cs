/*
 * Web designers for visual elements and for their formatters and data translators. When asked for
 * the wizard window, each one loads its editor control through the host's IControlLoaderService
 * and returns it. For any other window type it returns null, unlike the data stream and dashboard
 * designers, which answer only the designer window.
 */
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Design.Web;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.DataStreams.Web;
using SelleZo.Sequence.Runtime;
using System.Web;

namespace SelleZo.Sequence.DataStreams.Design.Web.Visuals
{
    #region Composite Visual

    /// <summary>
    /// Wizard designer for Visual that loads the composite visual definition wizard; unlike the
    /// other designers in this file it is not sealed, so subclasses may override GetView.
    /// </summary>
    public class CompositeVisualWebDesigner : WorkflowElementWebDesigner<Visual>
    {
        public override object GetView(WebDesignerWindowType viewType)
        {
            if (viewType == WebDesignerWindowType.WizardWindow)
            {
                return this.Host.GetService<SelleZo.Sequence.Design.Web.IControlLoaderService>().LoadControl("~/Web/UI/Analytics/Views/Visuals/CompositeVisualDefinitionWizardView.ascx");
            }

            return null;
        }
    }

    #endregion

    #region Grid Visual

    /// <summary>
    /// The grid data translator gets its own editor control; the grid formatter below is handled by
    /// a separate designer with a separate view.
    /// </summary>
    public sealed class GridDataTranslatorDesigner : WorkflowElementWebDesigner<GridDataTranslator>
    {
        public override object GetView(WebDesignerWindowType viewType)
        {
            if (viewType == WebDesignerWindowType.WizardWindow)
            {
                return this.Host.GetService<SelleZo.Sequence.Design.Web.IControlLoaderService>().LoadControl("~/Web/UI/Analytics/Views/Visuals/GridDataTranslatorEditor.ascx");
            }

            return null;
        }
    }

    /// <summary>
    /// Handles GridFormatter elements: the wizard shows the grid format control, and a request for
    /// any other window type returns null.
    /// </summary>
    public sealed class GridVisualFormatterDesigner : WorkflowElementWebDesigner<GridFormatter>
    {
        public override object GetView(WebDesignerWindowType viewType)
        {
            if (viewType == WebDesignerWindowType.WizardWindow)
            {
                return this.Host.GetService<SelleZo.Sequence.Design.Web.IControlLoaderService>().LoadControl("~/Web/UI/Analytics/Views/Visuals/VisualFormatGrid.ascx");
            }

            return null;
        }
    }

    #endregion

    #region Number Visual

    /// <summary>
    /// NumberFormatter elements open the number format control in the wizard; the control loader is
    /// fetched from the host on every call, not stored.
    /// </summary>
    public sealed class NumberVisualFormatterDesigner : WorkflowElementWebDesigner<NumberFormatter>
    {
        public override object GetView(WebDesignerWindowType viewType)
        {
            if (viewType == WebDesignerWindowType.WizardWindow)
            {
                return this.Host.GetService<SelleZo.Sequence.Design.Web.IControlLoaderService>().LoadControl("~/Web/UI/Analytics/Views/Visuals/VisualFormatNumber.ascx");
            }

            return null;
        }
    }
    #endregion

    #region Gauge Visual

    /// <summary>
    /// GaugeFormatter follows the same pattern with the gauge format control; GetView reads nothing
    /// from the formatter's current settings.
    /// </summary>
    public sealed class GaugeVisualFormatterDesigner : WorkflowElementWebDesigner<GaugeFormatter>
    {
        public override object GetView(WebDesignerWindowType viewType)
        {
            if (viewType == WebDesignerWindowType.WizardWindow)
            {
                return this.Host.GetService<SelleZo.Sequence.Design.Web.IControlLoaderService>().LoadControl("~/Web/UI/Analytics/Views/Visuals/VisualFormatGauge.ascx");
            }

            return null;
        }
    }
    #endregion

    #region Circular Visual

    /// <summary>
    /// CircularVisualFormatter elements map to the circular format control; the designer keeps no
    /// state of its own, so GetView gives the same kind of view every time.
    /// </summary>
    public sealed class CircularVisualFormatterDesigner : WorkflowElementWebDesigner<CircularVisualFormatter>
    {
        public override object GetView(WebDesignerWindowType viewType)
        {
            if (viewType == WebDesignerWindowType.WizardWindow)
            {
                return this.Host.GetService<SelleZo.Sequence.Design.Web.IControlLoaderService>().LoadControl("~/Web/UI/Analytics/Views/Visuals/VisualFormatCircular.ascx");
            }

            return null;
        }
    }

    #endregion

    #region MultiSeries VisualFormatter

    /// <summary>
    /// MultiSeriesFormatter elements use the multi-series format control, in the wizard window
    /// only.
    /// </summary>
    public sealed class MultiSeriesVisualFormatterDesigner : WorkflowElementWebDesigner<MultiSeriesFormatter>
    {
        public override object GetView(WebDesignerWindowType viewType)
        {
            if (viewType == WebDesignerWindowType.WizardWindow)
            {
                return this.Host.GetService<SelleZo.Sequence.Design.Web.IControlLoaderService>().LoadControl("~/Web/UI/Analytics/Views/Visuals/VisualFormatMultiSeries.ascx");
            }

            return null;
        }
    }

    #endregion

    #region RowTo LabelValue

    /// <summary>
    /// RowToLabelValueDataTranslator elements get their translator editor control in the wizard;
    /// other window types return null.
    /// </summary>
    public sealed class RowToLabelValueDataTranslatorDesigner : WorkflowElementWebDesigner<RowToLabelValueDataTranslator>
    {
        public override object GetView(WebDesignerWindowType viewType)
        {
            if (viewType == WebDesignerWindowType.WizardWindow)
            {
                return this.Host.GetService<SelleZo.Sequence.Design.Web.IControlLoaderService>().LoadControl("~/Web/UI/Analytics/Views/Visuals/RowToLabelValueDataTranslatorEditor.ascx");
            }

            return null;
        }
    }

    #endregion

    #region Scalar

    /// <summary>
    /// ScalarTranslator elements open the scalar translator editor; as with the other translators
    /// here, only the wizard window has a view.
    /// </summary>
    public sealed class ScalarTranslatorDesigner : WorkflowElementWebDesigner<ScalarTranslator>
    {
        public override object GetView(WebDesignerWindowType viewType)
        {
            if (viewType == WebDesignerWindowType.WizardWindow)
            {
                return this.Host.GetService<SelleZo.Sequence.Design.Web.IControlLoaderService>().LoadControl("~/Web/UI/Analytics/Views/Visuals/ScalarTranslatorEditor.ascx");
            }

            return null;
        }
    }

    #endregion

    #region TableToLabelValue

    /// <summary>
    /// TableToLabelValueDataTranslator has its own editor, separate from that of the row-based
    /// label-value translator above.
    /// </summary>
    public sealed class TableToLabelValueDataTranslatorDesigner : WorkflowElementWebDesigner<TableToLabelValueDataTranslator>
    {
        public override object GetView(WebDesignerWindowType viewType)
        {
            if (viewType == WebDesignerWindowType.WizardWindow)
            {
                return this.Host.GetService<SelleZo.Sequence.Design.Web.IControlLoaderService>().LoadControl("~/Web/UI/Analytics/Views/Visuals/TableToLabelValueDataTranslatorEditor.ascx");
            }

            return null;
        }
    }

    #endregion

    #region LineColumnBar Visual

    /// <summary>
    /// LineColumnBarFormatter elements are all edited through the single VisualFormatLineColumnBar
    /// control in the wizard.
    /// </summary>
    public sealed class LineColumnBarVisualFormatterDesigner : WorkflowElementWebDesigner<LineColumnBarFormatter>
    {
        public override object GetView(WebDesignerWindowType viewType)
        {
            if (viewType == WebDesignerWindowType.WizardWindow)
            {
                return this.Host.GetService<SelleZo.Sequence.Design.Web.IControlLoaderService>().LoadControl("~/Web/UI/Analytics/Views/Visuals/VisualFormatLineColumnBar.ascx");
            }

            return null;
        }
    }

    #endregion

    #region TableToMultiSeriesTranslator

    /// <summary>
    /// TableToMultiSeriesTranslator elements open their translator editor in the wizard; the ~/
    /// path is resolved relative to the web application root.
    /// </summary>
    public sealed class TableToMultiSeriesTranslatorDesigner : WorkflowElementWebDesigner<TableToMultiSeriesTranslator>
    {
        public override object GetView(WebDesignerWindowType viewType)
        {
            if (viewType == WebDesignerWindowType.WizardWindow)
            {
                return this.Host.GetService<SelleZo.Sequence.Design.Web.IControlLoaderService>().LoadControl("~/Web/UI/Analytics/Views/Visuals/TableToMultiSeriesTranslatorEditor.ascx");
            }

            return null;
        }
    }

    #endregion

    #region Visual

    /// <summary>
    /// A second designer for Visual, which loads the general visual definition wizard rather than
    /// the composite one; which of the two designers a Visual gets is not decided here.
    /// </summary>
    public sealed class VisualWebDesigner : WorkflowElementWebDesigner<Visual>
    {
        public override object GetView(WebDesignerWindowType viewType)
        {
            if (viewType == WebDesignerWindowType.WizardWindow)
            {
                return this.Host.GetService<SelleZo.Sequence.Design.Web.IControlLoaderService>().LoadControl("~/Web/UI/Analytics/Views/Visuals/VisualDefinitionWizardView.ascx");
            }

            return null;
        }
    }

    #endregion
}
