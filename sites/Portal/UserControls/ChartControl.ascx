<%@ Control Language="C#" Inherits="SelleZo.Sequence.Runtime.Web.UI.UserControls.ChartControl, SelleZo.Sequence.Runtime.Web.UI" %>
<asp:UpdatePanel ID="UpdatePanel1" runat="server"><ContentTemplate>
<table id="ChartTable" runat="server">
<tr id="ChartTitleTr" runat="server"><td id="ChartTitleEmptyCell" runat="server"></td><td><asp:Label ID="ChartTitleLabel" runat="server" /></td></tr>
<tr id="ChartDescriptionTr" runat="server"><td><div id="ChartDescriptionDiv" runat="server"><asp:Label ID="ChartDescriptionLabel" runat="server" /></div></td></tr>
<tr id="ChartParametersTr" runat="server"><td>
<table id="ParameterTable" runat="server"></table>
<div id="ReCalculationDiv" runat="server">
<table><tr><td id="ReCalcButtonTd" runat="server"><asp:Button ID="ReCalcButton" runat="server" OnClick="OnReCalcButtonClick" /></td></tr></table>
</div>
<input type="hidden" id="stateDivSP" runat="server" />
<img id="OpenCloseImg" runat="server" />
</td></tr>
<tr id="ChartObjectTr" runat="server"><td id="ChartObjectTd" runat="server"></td></tr>
<tr id="ChartLegendTr" runat="server"><td></td></tr>
<tr id="ChartTitleBottomTr" runat="server"><td><img id="InvestigateImg" runat="server" /><span id="investigateSeparate" runat="server"></span><img id="TrendImg" runat="server" /><span id="trendSeparate" runat="server"></span><img id="PrintImg" runat="server" /></td></tr>
</table>
</ContentTemplate></asp:UpdatePanel>
