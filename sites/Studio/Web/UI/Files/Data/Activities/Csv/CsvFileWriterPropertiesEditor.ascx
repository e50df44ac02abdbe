<%@ Control Language="C#" Inherits="SelleZo.Sequence.Files.Data.Design.Web.UI.Files.Data.Activities.Csv.CsvFileWriterPropertiesEditor, SelleZo.Sequence.Files.Data.Design" %>
<%@ Register TagPrefix="uc" TagName="CsvFileWriterFieldDelimiters" Src="~/Web/UI/Files/Data/Activities/Csv/CsvFileWriterFieldDelimiters.ascx" %>
<%@ Register TagPrefix="uc" TagName="FileDataSourceEncoding" Src="~/Web/UI/Files/Data/FileDataSourceEncoding.ascx" %>
<%@ Register TagPrefix="uc" TagName="FileDataSourceFormat" Src="~/Web/UI/Files/Data/FileDataSourceFormat.ascx" %>
<asp:UpdatePanel ID="DataSourcePropertiesUpdatePanel" runat="server" />
<uc:FileDataSourceFormat ID="FileFormatEditor" runat="server" />
<uc:FileDataSourceEncoding ID="FileEncodingEditor" runat="server" />
<asp:Label ID="FieldTypeLabel" runat="server" />
<asp:RadioButtonList ID="FieldTypeRadioButtonList" runat="server" />
<uc:CsvFileWriterFieldDelimiters ID="FileDelimitersEditor" runat="server" />
<asp:CheckBox ID="FirstRowContainsHeaderCheckBox" runat="server" />
<asp:CheckBox ID="FieldEnclosedInQuotesCheckBox" runat="server" />
<asp:CheckBox ID="TrimWhiteSpacesCheckBox" runat="server" />
