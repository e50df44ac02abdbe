<%@ Control Language="C#" Inherits="SelleZo.Sequence.DataStreams.Design.Views.Visuals.VisualProperties, SelleZo.Sequence.DataStreams.Design" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="uc" TagName="VisualPreviewView" Src="~/Web/UI/Analytics/Views/Visuals/VisualPreviewView.ascx" %>
<asp:TextBox ID="VisualName" runat="server" />
<sd:WorkflowElementMemberValidator ID="VisualUniqueNameValidator" runat="server" ControlToValidate="VisualName" />
<asp:RegularExpressionValidator ID="VisualNameRegularExpressionValidator" ControlToValidate="VisualName" runat="server" />
<asp:TextBox ID="VisualTitle" runat="server" />
<asp:RegularExpressionValidator ID="VisualTitleRegularExpressionValidator" ControlToValidate="VisualTitle" runat="server" />
<asp:TextBox ID="VisualDescription" runat="server" />
<asp:RegularExpressionValidator ID="VisualDescriptionRegularExpressionValidator" ControlToValidate="VisualDescription" runat="server" />
<asp:Image ID="VisualTypeImage" runat="server" />
<asp:Label ID="VisualTypeLabel" runat="server" />
<asp:Panel ID="PreviewPanel" runat="server" />
<uc:VisualPreviewView ID="VisualPreview" runat="server" />
