<%@ Control Language="C#" Inherits="SelleZo.Sequence.HotOperations.Web.UserControls.HotOperationSolutionSelector, SelleZo.Sequence.HotOperations.Web" %>
<asp:Panel ID="SolutionSelectorMenuPanel" runat="server" />
