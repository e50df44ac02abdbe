<%@ Control Language="C#" Inherits="SelleZo.Sequence.Files.Data.Design.Web.UI.Files.Data.FileDataSourceEncoding, SelleZo.Sequence.Files.Data.Design" %>
<%@ Register TagPrefix="rad" Namespace="SelleZo.Rad.Web.UI" Assembly="SelleZo.Rad.Web.UI" %>
<asp:Label ID="EncodingLabel" runat="server" />
<rad:RadComboBox ID="EncodingRadComboBox" runat="server" />
