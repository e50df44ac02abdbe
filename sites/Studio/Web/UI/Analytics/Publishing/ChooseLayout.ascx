<%@ Control Language="C#" Inherits="SelleZo.Sequence.Analytics.Design.Publishing.ChooseLayout, SelleZo.Sequence.Analytics.Design" %>
<table>
<tr id="trTemplateList" runat="server"><td></td></tr>
</table>
<asp:ListView ID="lvTemplates" runat="server"><LayoutTemplate><asp:PlaceHolder ID="itemPlaceholder" runat="server" /></LayoutTemplate><ItemTemplate><table><tr><td id="tdTemplateWrapper" runat="server"></td></tr></table><asp:Label ID="lblTemplateName" runat="server" /><asp:Image ID="imgTemplateIcon" runat="server" /><asp:HiddenField ID="hfDescriptionIconPath" runat="server" /><asp:HiddenField ID="hfDescriptionText" runat="server" /><asp:HiddenField ID="hfNumberOfZones" runat="server" /></ItemTemplate></asp:ListView>
<asp:Literal ID="templateWrapperSelectedCss" runat="server" />
<asp:Label ID="lblName" runat="server" />
<asp:TextBox ID="txtName" runat="server" />
<asp:RequiredFieldValidator ID="rfvName" runat="server" ControlToValidate="txtName" />
<asp:CustomValidator ID="cvName" runat="server" ControlToValidate="txtName" />
<asp:CheckBox ID="chkOverwrite" runat="server" />
<asp:Label ID="lblOverwrite" runat="server" />
<asp:Image ID="imgDescriptionTemplateIcon" runat="server" />
<asp:Label ID="lblDescriptionTemplateName" runat="server" />
<asp:Label ID="lblDescriptionTemplateText" runat="server" />
<asp:HiddenField ID="hfSelectedGeneration" runat="server" />
<asp:HiddenField ID="hfSelectedTemplate" runat="server" />
<asp:HiddenField ID="hfSelectedTemplateIndex" runat="server" />
<asp:CustomValidator ID="cvSelectedTemplateIndex" runat="server" />
<asp:UpdatePanel ID="childUpdatePanel" runat="server" />
<asp:Label ID="lblChooseVisuals" runat="server" />
<asp:Label ID="lblDimensionLocation" runat="server" />
<asp:ListBox ID="lstAvailableVisuals" runat="server" />
<asp:ImageButton ID="ibtnAdd" runat="server" />
<asp:ImageButton ID="ibtnDelete" runat="server" />
<asp:ListBox ID="lstSelectedVisuals" runat="server" />
<asp:ImageButton ID="ibtnMoveUp" runat="server" />
<asp:ImageButton ID="ibtnMoveDown" runat="server" />
<asp:DropDownList ID="cmbDimensionLocation" runat="server" />
<asp:Button ID="btnClearVisualsSelection" runat="server" />
<asp:CustomValidator ID="cvSelectedVisuals" runat="server" />
