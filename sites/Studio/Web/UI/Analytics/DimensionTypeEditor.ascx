<%@ Control Language="C#" Inherits="SelleZo.Sequence.Analytics.Design.DimensionTypeEditor, SelleZo.Sequence.Analytics.Design" %>
<%@ Register TagPrefix="rad" Namespace="SelleZo.Rad.Web.UI" Assembly="SelleZo.Rad.Web.UI" %>
<%@ Register TagPrefix="uc" TagName="DataSourceDimensionTypeSourceEditor" Src="~/Web/UI/Analytics/DataSourceDimensionTypeSourceEditor.ascx" %>
<%@ Register TagPrefix="uc" TagName="InputDimensionTypeSourceEditor" Src="~/Web/UI/Analytics/InputDimensionTypeSourceEditor.ascx" %>
<asp:Label ID="DimensionCaptionLabel" runat="server" />
<rad:RadTextBox ID="DimensionCaptionRadTextBox" runat="server" OnTextChanged="OnDimensionCaptionTextBoxTextChanged" />
<asp:RequiredFieldValidator ID="CaptionRequiredValidator" runat="server" ControlToValidate="DimensionCaptionRadTextBox" />
<asp:CustomValidator ID="DimensionCaptionRegExValidator" runat="server" ControlToValidate="DimensionCaptionRadTextBox" ErrorMessage="The caption must start with a letter and hold only letters, digits and spaces." OnServerValidate="OnDimensionCaptionRegExValidatorServerValidate" />
<asp:Label ID="DimensionTypeLabel" runat="server" />
<rad:RadComboBox ID="DimensionTypeComboBox" runat="server" AutoPostBack="true" OnSelectedIndexChanged="OnDimensionTypeComboBoxSelectedIndexChanged"><Items><rad:RadComboBoxItem Text="Input" Value="ExplicitDimension" /><rad:RadComboBoxItem Text="Data Source" Value="DataSourceDimension" /></Items></rad:RadComboBox>
<asp:Panel ID="DimensionTypeEditorPanel" runat="server"><uc:InputDimensionTypeSourceEditor ID="InputDimensionTypeSourceEditor" runat="server" Visible="false" /><uc:DataSourceDimensionTypeSourceEditor ID="DataSourceDimensionTypeSourceEditor" runat="server" Visible="false" /></asp:Panel>
