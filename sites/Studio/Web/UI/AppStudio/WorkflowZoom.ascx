<%@ Control Language="C#" Inherits="SelleZo.Sequence.AppStudio.WorkflowZoom, SelleZo.Sequence.AppStudio" %>
<asp:DropDownList ID="zoomDropDown" runat="server" />
