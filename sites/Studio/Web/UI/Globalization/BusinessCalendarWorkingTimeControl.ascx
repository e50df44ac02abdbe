<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Globalization.BusinessCalendarWorkingTimeControl, SelleZo.Sequence.Design" %>
<asp:Label ID="DayNameLabel" runat="server" />
<input type="checkbox" id="WorkingDayCheckBox" runat="server" />
<asp:Label ID="StartLabel" runat="server" />
<asp:DropDownList ID="StartHourDropDownList" runat="server" />
<asp:DropDownList ID="StartMinutesDropDownList" runat="server" />
<asp:Label ID="EndLabel" runat="server" />
<asp:DropDownList ID="EndHourDropDownList" runat="server" />
<asp:DropDownList ID="EndMinutesDropDownList" runat="server" />
