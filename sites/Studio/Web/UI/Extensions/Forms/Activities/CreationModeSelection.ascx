<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Forms.Activities.CreationModeSelection, SelleZo.Sequence.Extensions.Design" %>
<%@ Register TagPrefix="rad" Namespace="SelleZo.Rad.Web.UI" Assembly="SelleZo.Rad.Web.UI" %>
<table>
<tr id="descriptionRow" runat="server"><td></td></tr>
<tr id="generationHeaderRow" runat="server"><td></td></tr>
<tr id="generationDescriptionRow" runat="server"><td></td></tr>
<tr id="generationListRow" runat="server"><td></td></tr>
<tr id="templateHeaderRow" runat="server"><td></td></tr>
<tr id="templateDescriptionRow" runat="server"><td></td></tr>
<tr id="templateListRow" runat="server"><td></td></tr>
</table>
<asp:ListView ID="viewGeneration" runat="server"><LayoutTemplate><asp:PlaceHolder ID="itemPlaceholder" runat="server" /></LayoutTemplate><ItemTemplate><asp:Label ID="typeName" runat="server" /><table><tr><td id="typeWrapper" runat="server"></td></tr></table></ItemTemplate></asp:ListView>
<asp:ListView ID="viewTemplates" runat="server"><LayoutTemplate><asp:PlaceHolder ID="itemPlaceholder" runat="server" /></LayoutTemplate><ItemTemplate><asp:Label ID="templateName" runat="server" /><asp:Image ID="templateIcon" runat="server" /><table><tr><td id="templateWrapper" runat="server"></td></tr></table></ItemTemplate></asp:ListView>
<asp:Literal ID="templateWrapperSelectedCss" runat="server" />
<asp:Panel ID="CompatibilityPanel" runat="server" />
<rad:RadComboBox ID="CompatibilityComboBox" runat="server" />
<asp:Label ID="descriptionLable" runat="server" />
<asp:DropDownList ID="queriesDropDown" runat="server" />
<asp:Label ID="templateHeaderLabel" runat="server" />
<asp:HiddenField ID="selectedGeneration" runat="server" />
<asp:HiddenField ID="selectedTemplate" runat="server" />
