<%@ Control Language="C#" Inherits="SelleZo.Sequence.Files.Data.Design.Web.UI.Files.Data.CsvFileDataSourcePropertiesEditor, SelleZo.Sequence.Files.Data.Design" %>
<%@ Register TagPrefix="uc" TagName="CsvFileDataSourceFieldDelimiters" Src="~/Web/UI/Files/Data/Csv/CsvFileDataSourceFieldDelimiters.ascx" %>
<%@ Register TagPrefix="uc" TagName="FileDataSourceEncoding" Src="~/Web/UI/Files/Data/FileDataSourceEncoding.ascx" %>
<%@ Register TagPrefix="uc" TagName="FileDataSourceFormat" Src="~/Web/UI/Files/Data/FileDataSourceFormat.ascx" %>
<asp:UpdatePanel ID="DataSourcePropertiesUpdatePanel" runat="server" />
<uc:FileDataSourceFormat ID="FileFormatEditor" runat="server" />
<uc:FileDataSourceEncoding ID="FileEncodingEditor" runat="server" />
<asp:Label ID="FieldTypeLabel" runat="server" />
<asp:RadioButtonList ID="FieldTypeRadioButtonList" runat="server" AutoPostBack="true" OnSelectedIndexChanged="OnFieldTypeRadioButtonListSelectedIndexChanged"><asp:ListItem Text="Delimited" Value="Delimited" /><asp:ListItem Text="Fixed width" Value="FixedWidth" /></asp:RadioButtonList>
<uc:CsvFileDataSourceFieldDelimiters ID="FileDelimitersEditor" runat="server" />
<asp:Label ID="CommentTokensLabel" runat="server" />
<asp:Label ID="CommentTokensDescription" runat="server" />
<asp:TextBox ID="CommentTokensTextBox" runat="server" />
<asp:CheckBox ID="FirstRowContainsHeaderCheckBox" runat="server" />
<asp:CheckBox ID="FieldEnclosedInQuotesCheckBox" runat="server" />
<asp:CheckBox ID="TrimWhiteSpacesCheckBox" runat="server" />
