<%@ Control Language="C#" Inherits="SelleZo.Sequence.Analytics.Design.Publishing.ChooseLayout, SelleZo.Sequence.Analytics.Design" %>
<table>
<tr id="trTemplateList" runat="server"><td></td></tr>
</table>
<asp:ListView ID="lvTemplates" runat="server" OnItemDataBound="lvTemplates_ItemDataBound"><LayoutTemplate><asp:PlaceHolder ID="itemPlaceholder" runat="server" /></LayoutTemplate><ItemTemplate><table><tr><td id="tdTemplateWrapper" runat="server"></td></tr></table><asp:Label ID="lblTemplateName" runat="server" /><asp:Image ID="imgTemplateIcon" runat="server" /><asp:HiddenField ID="hfDescriptionIconPath" runat="server" /><asp:HiddenField ID="hfDescriptionText" runat="server" /><asp:HiddenField ID="hfNumberOfZones" runat="server" /></ItemTemplate></asp:ListView>
<asp:Literal ID="templateWrapperSelectedCss" runat="server" />
<asp:Label ID="lblName" runat="server" />
<asp:TextBox ID="txtName" runat="server" />
<asp:RequiredFieldValidator ID="rfvName" runat="server" ControlToValidate="txtName" />
<asp:CustomValidator ID="cvName" runat="server" ControlToValidate="txtName" ErrorMessage="The page name holds characters a file name cannot." OnServerValidate="cvName_ServerValidate" />
<asp:CheckBox ID="chkOverwrite" runat="server" />
<asp:Label ID="lblOverwrite" runat="server" />
<asp:Image ID="imgDescriptionTemplateIcon" runat="server" />
<asp:Label ID="lblDescriptionTemplateName" runat="server" />
<asp:Label ID="lblDescriptionTemplateText" runat="server" />
<asp:HiddenField ID="hfSelectedGeneration" runat="server" />
<asp:HiddenField ID="hfSelectedTemplate" runat="server" />
<asp:HiddenField ID="hfSelectedTemplateIndex" runat="server" />
<asp:CustomValidator ID="cvSelectedTemplateIndex" runat="server" ErrorMessage="Choose a layout." OnServerValidate="cvSelectedTemplateIndex_ServerValidate" />
<asp:UpdatePanel ID="childUpdatePanel" runat="server" />
<asp:Label ID="lblChooseVisuals" runat="server" />
<asp:Label ID="lblDimensionLocation" runat="server" />
<asp:ListBox ID="lstAvailableVisuals" runat="server" />
<asp:ImageButton ID="ibtnAdd" runat="server" AlternateText="Add" CausesValidation="false" OnClick="ibtnAdd_Click" />
<asp:ImageButton ID="ibtnDelete" runat="server" AlternateText="Remove" CausesValidation="false" OnClick="ibtnDelete_Click" />
<asp:ListBox ID="lstSelectedVisuals" runat="server" />
<asp:ImageButton ID="ibtnMoveUp" runat="server" AlternateText="Move up" CausesValidation="false" OnClick="ibtnMoveUp_Click" />
<asp:ImageButton ID="ibtnMoveDown" runat="server" AlternateText="Move down" CausesValidation="false" OnClick="ibtnMoveDown_Click" />
<asp:DropDownList ID="cmbDimensionLocation" runat="server" />
<asp:Button ID="btnClearVisualsSelection" runat="server" Text="Clear" CausesValidation="false" OnClick="btnClearVisualsSelection_Click" />
<asp:CustomValidator ID="cvSelectedVisuals" runat="server" ErrorMessage="Choose the visuals to show." OnServerValidate="cvSelectedVisuals_ServerValidate" />
