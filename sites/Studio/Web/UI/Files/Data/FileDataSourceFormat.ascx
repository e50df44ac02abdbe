<%@ Control Language="C#" Inherits="SelleZo.Sequence.Files.Data.Design.Web.UI.Files.Data.FileDataSourceFormat, SelleZo.Sequence.Files.Data.Design" %>
<%@ Register TagPrefix="rad" Namespace="SelleZo.Rad.Web.UI" Assembly="SelleZo.Rad.Web.UI" %>
<asp:Label ID="FormatLabel" runat="server" />
<rad:RadComboBox ID="FormatComboBox" runat="server" />
