<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Globalization.BusinessCalendarEditor, SelleZo.Sequence.Design" %>
<asp:TextBox ID="NameTextBox" runat="server" />
<asp:TextBox ID="DescriptionTextBox" runat="server" />
<asp:DropDownList ID="FirstDayOfWeekDropDownList" runat="server" />
