<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Deployment.ActionStatus, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<asp:Panel ID="pnlActionStatus" runat="server" />
<asp:Panel ID="pnlErrorMessage" runat="server" />
<asp:Image ID="imgError" runat="server" />
<asp:Label ID="lblFailureMessage" runat="server" />
<asp:Label ID="lblWith" runat="server" />
<asp:Label ID="lblElementNameError" runat="server" />
<asp:Label ID="lblErrorMessage" runat="server" />
<asp:Label ID="lblErrorInststruction" runat="server" />
<asp:Panel ID="pnlSuccesMessage" runat="server" />
<asp:Image ID="imgSuccess" runat="server" />
<asp:Label ID="lblSuccessMessage" runat="server" />
<asp:Label ID="lblElementType" runat="server" />
<asp:Label ID="lblElementName" runat="server" />
<asp:Label ID="lblElementStatus" runat="server" />
<sd:WizardButton ID="btnViewLog" runat="server" />
