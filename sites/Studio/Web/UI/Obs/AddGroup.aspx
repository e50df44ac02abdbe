<%@ Page Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Obs.AddGroup, SelleZo.Sequence.Design" MasterPageFile="~/Web/UI/Masters/ObsMaster.master" %>
<%@ Register TagPrefix="uc" TagName="GroupPropertiesControl" Src="~/Web/UI/Obs/GroupPropertiesControl.ascx" %>
<asp:Content ContentPlaceHolderID="content" runat="server">
<uc:GroupPropertiesControl ID="GroupProperties" runat="server" OnSave="GroupProperties_Save" />
</asp:Content>
