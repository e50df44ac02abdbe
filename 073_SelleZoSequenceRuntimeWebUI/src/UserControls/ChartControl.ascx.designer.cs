// The controls of ChartControl.ascx that the code-behind uses, declared with the types their uses need.
namespace SelleZo.Sequence.Runtime.Web.UI.UserControls
{
    public partial class ChartControl
    {
        protected global::System.Web.UI.UpdatePanel UpdatePanel1;
        protected global::System.Web.UI.HtmlControls.HtmlTable ChartTable;
        protected global::System.Web.UI.HtmlControls.HtmlTableRow ChartTitleTr;
        protected global::System.Web.UI.HtmlControls.HtmlTableCell ChartTitleEmptyCell;
        protected global::System.Web.UI.WebControls.Label ChartTitleLabel;
        protected global::System.Web.UI.HtmlControls.HtmlTableRow ChartDescriptionTr;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl ChartDescriptionDiv;
        protected global::System.Web.UI.WebControls.Label ChartDescriptionLabel;
        protected global::System.Web.UI.HtmlControls.HtmlTableRow ChartParametersTr;
        protected global::System.Web.UI.HtmlControls.HtmlTable ParameterTable;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl ReCalculationDiv;
        protected global::System.Web.UI.HtmlControls.HtmlTableCell ReCalcButtonTd;
        protected global::System.Web.UI.WebControls.Button ReCalcButton;
        protected global::System.Web.UI.HtmlControls.HtmlInputHidden stateDivSP;
        protected global::System.Web.UI.HtmlControls.HtmlImage OpenCloseImg;
        protected global::System.Web.UI.HtmlControls.HtmlTableRow ChartObjectTr;
        protected global::System.Web.UI.HtmlControls.HtmlTableCell ChartObjectTd;
        protected global::System.Web.UI.HtmlControls.HtmlTableRow ChartLegendTr;
        protected global::System.Web.UI.HtmlControls.HtmlTableRow ChartTitleBottomTr;
        protected global::System.Web.UI.HtmlControls.HtmlImage InvestigateImg;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl investigateSeparate;
        protected global::System.Web.UI.HtmlControls.HtmlImage TrendImg;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl trendSeparate;
        protected global::System.Web.UI.HtmlControls.HtmlImage PrintImg;
    }
}
