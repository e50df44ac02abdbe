<%@ Control Language="C#" Inherits="SelleZo.Sequence.Files.Data.Design.Web.UI.Files.Data.Activities.OpenXml.OpenXmlFileWriterPropertiesEditor, SelleZo.Sequence.Files.Data.Design" %>
<%@ Register TagPrefix="rad" Namespace="SelleZo.Rad.Web.UI" Assembly="SelleZo.Rad.Web.UI" %>
<%@ Register TagPrefix="uc" TagName="FileDataSourceEncoding" Src="~/Web/UI/Files/Data/FileDataSourceEncoding.ascx" %>
<%@ Register TagPrefix="uc" TagName="FileDataSourceFormat" Src="~/Web/UI/Files/Data/FileDataSourceFormat.ascx" %>
<asp:UpdatePanel ID="DataSourcePropertiesUpdatePanel" runat="server" />
<uc:FileDataSourceFormat ID="FileFormatEditor" runat="server" />
<uc:FileDataSourceEncoding ID="FileEncodingEditor" runat="server" />
<asp:Label ID="SheetNameLabel" runat="server" />
<asp:Label ID="SheetDescriptionLabel" runat="server" />
<asp:TextBox ID="SheetNameTextBox" runat="server" />
<asp:Label ID="HandlingMethodLabel" runat="server" />
<rad:RadComboBox ID="CharacterHandlingRadComboBox" runat="server" />
<asp:CheckBox ID="FirstRowContainsHeaderCheckBox" runat="server" />
