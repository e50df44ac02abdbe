<%@ Control Language="C#" Inherits="SelleZo.Sequence.UXStudio.Views.AspMarkup.Wizards.DataSource.OrderByExpression, SelleZo.Sequence.UXStudio" %>
<asp:Panel ID="OrderByExpressionPanel" runat="server"><asp:Literal ID="LegendText" runat="server" /><asp:DropDownList ID="SelectParameterDropDown" runat="server" /><asp:RadioButtonList ID="SortDirectionRadioButtonList" runat="server" /></asp:Panel>
