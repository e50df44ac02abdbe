<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.SourceControl.SourceControlEditor, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="rad" Namespace="SelleZo.Rad.Web.UI" Assembly="SelleZo.Rad.Web.UI" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<sd:GridView ID="ActivitiesGridView" runat="server" />
<rad:RadButton ID="checkInButton" runat="server" />
<rad:RadButton ID="checkOutButton" runat="server" />
<asp:UpdatePanel ID="ActivitiesListUpdatePanel" runat="server" />
<rad:RadButton ID="undoChangesButton" runat="server" />
