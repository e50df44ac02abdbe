<%@ Page Language="C#" Inherits="SelleZo.Sequence.Studio.Tables.OrgTree.AddGroup, SelleZo.Sequence.Studio" MasterPageFile="~/ObsMaster.Master" %>
<%@ Register TagPrefix="uc" TagName="GroupPropertiesControl" Src="~/Tables/OrgTree/GroupPropertiesControl.ascx" %>
<asp:Content ContentPlaceHolderID="content" runat="server">
<uc:GroupPropertiesControl ID="GroupProperties" runat="server" OnSave="GroupProperties_Save" />
</asp:Content>
