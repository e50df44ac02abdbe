<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Common.UserControls.IconSelector, SelleZo.Sequence.Design" %>
<asp:UpdatePanel ID="IconSelectorUpdatePanel" runat="server" />
<asp:HiddenField ID="IconHiddenField" runat="server" OnValueChanged="OnIconHiddenFieldValueChanged" />
<asp:Label ID="CurrentIconLabel" runat="server" />
<asp:Button ID="SelectIconButton" runat="server" />
<div id="IconsPanel" runat="server"></div>
