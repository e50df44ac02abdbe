<%@ Control Language="C#" Inherits="SelleZo.Sequence.UXStudio.Views.AspMarkup.DataModelToolbox, SelleZo.Sequence.UXStudio" %>
<%@ Register TagPrefix="uxdm" Namespace="SelleZo.Sequence.UXStudio.DataModel" Assembly="SelleZo.Sequence.UXStudio" %>
<uxdm:DataSourceTree ID="DataSourceTreeControl" runat="server" />
