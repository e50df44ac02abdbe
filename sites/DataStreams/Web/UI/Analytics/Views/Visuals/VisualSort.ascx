<%@ Control Language="C#" Inherits="SelleZo.Sequence.DataStreams.Design.Views.Visuals.VisualSort, SelleZo.Sequence.DataStreams.Design" %>
<%@ Register TagPrefix="rad" Namespace="SelleZo.Rad.Web.UI" Assembly="SelleZo.Rad.Web.UI" %>
<%@ Register TagPrefix="uc" TagName="VisualPreviewView" Src="~/Web/UI/Analytics/Views/Visuals/VisualPreviewView.ascx" %>
<rad:RadComboBox ID="SortByComboBox" runat="server" />
<asp:CustomValidator ID="SortByComboBoxCustomValidator" runat="server" />
<asp:RadioButtonList ID="SortDirectionRadioButtonList" runat="server" />
<asp:Label ID="SortByNotificationLabel" runat="server" />
<uc:VisualPreviewView ID="VisualPreview" runat="server" />
