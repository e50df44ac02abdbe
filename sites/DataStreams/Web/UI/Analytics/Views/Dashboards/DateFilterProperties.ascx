<%@ Control Language="C#" Inherits="SelleZo.Sequence.DataStreams.Design.Views.Dashboards.DateFilterProperties, SelleZo.Sequence.DataStreams.Design" %>
<asp:DropDownList ID="DateTypeDropDownList" runat="server" />
<asp:RequiredFieldValidator ID="DateTypeValidator" ControlToValidate="DateTypeDropDownList" runat="server" />
