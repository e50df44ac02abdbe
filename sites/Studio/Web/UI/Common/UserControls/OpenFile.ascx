<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Common.UserControls.OpenFile, SelleZo.Sequence.Design" %>
<asp:DataList ID="dlFilesAndFolders" runat="server" OnItemDataBound="dlFilesAndFolders_ItemDataBound" OnItemCommand="dlFilesAndFolders_ItemCommand"><ItemTemplate><asp:Image ID="imgItemName" runat="server" /><asp:Label ID="lblItemName" runat="server" /><asp:Button ID="btnItemName" runat="server" CommandName="ItemClicked" /><asp:HiddenField ID="hfItemArguments" runat="server" /><asp:HyperLink ID="hlItemName" runat="server" /></ItemTemplate></asp:DataList>
<asp:Panel ID="lookInPanel" runat="server" />
<asp:UpdatePanel ID="LookinUpdatePanel" runat="server" />
<asp:Label ID="lblPath" runat="server" />
<asp:TextBox ID="txtPath" runat="server" />
<asp:ImageButton ID="ibtngoUp" runat="server" />
<asp:UpdatePanel ID="SearchUpdatePanel" runat="server" />
<asp:TextBox ID="SearchInFolderTextBox" runat="server" />
<asp:UpdatePanel ID="FilterListUpdatePanel" runat="server" />
<asp:UpdatePanel ID="FileNameUpdatePanel" runat="server" />
<asp:Label ID="lblFileName" runat="server" />
<asp:TextBox ID="txtFileName" runat="server" />
