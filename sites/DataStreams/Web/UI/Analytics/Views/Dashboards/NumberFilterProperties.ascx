<%@ Control Language="C#" Inherits="SelleZo.Sequence.DataStreams.Design.Views.Dashboards.NumberFilterProperties, SelleZo.Sequence.DataStreams.Design" %>
<asp:DropDownList ID="NumberTypeDropDownList" runat="server" />
<asp:RequiredFieldValidator ID="NumberTypeValidator" ControlToValidate="NumberTypeDropDownList" runat="server" />
