<%@ Control Language="C#" Inherits="SelleZo.Sequence.HotOperations.Design.Web.UI.Solutions.ContainerEditor, SelleZo.Sequence.HotOperations.Design" %>
<asp:DropDownList ID="ContainersDropDownList" runat="server" AutoPostBack="true" OnSelectedIndexChanged="OnContainersDropDownListSelectedIndexChanged" />
<asp:Label ID="ContainersDropDownMissingLabel" runat="server" />
