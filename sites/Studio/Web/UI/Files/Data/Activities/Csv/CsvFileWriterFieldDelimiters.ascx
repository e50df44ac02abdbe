<%@ Control Language="C#" Inherits="SelleZo.Sequence.Files.Data.Design.Web.UI.Files.Data.Activities.Csv.CsvFileWriterFieldDelimiters, SelleZo.Sequence.Files.Data.Design" %>
<asp:Panel ID="FileDelimitersPanel" runat="server" />
<asp:Label ID="FieldDelimitersLabes" runat="server" />
<asp:RadioButtonList ID="DelimitersRadioButtonList" runat="server" />
<asp:TextBox ID="OtherDelimiterTextBox" runat="server" />
<asp:CustomValidator ID="DelimitersRequiredValidator" runat="server" />
