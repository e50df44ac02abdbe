<%@ Control Language="C#" Inherits="SelleZo.Sequence.Analytics.Design.ChartVisualCategoryField, SelleZo.Sequence.Analytics.Design" %>
<%@ Register TagPrefix="rad" Namespace="SelleZo.Rad.Web.UI" Assembly="SelleZo.Rad.Web.UI" %>
<rad:RadComboBox ID="CategoryFieldComboBox" runat="server" />
<rad:RadComboBox ID="CategoryFormatComboBox" runat="server" />
<asp:ImageButton ID="DeleteCategoryField" runat="server" />
