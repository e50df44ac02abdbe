<%@ Control Language="C#" Inherits="SelleZo.Sequence.Flowtime.Controls.FormViewerControl, SelleZo.Sequence.Flowtime.Controls" %>
<%@ Register TagPrefix="sw" Namespace="SelleZo.Sequence.Web.UI" Assembly="SelleZo.Sequence.Extensions" %>
<sw:DataManagerControlProxy ID="dataManagerControlProxy" runat="server" />
<asp:PlaceHolder ID="formLoaderPlaceHolder" runat="server" />
