<%@ WebService Language="C#" Class="SelleZo.Sequence.Studio.Administration.AdministrationService, SelleZo.Sequence.Studio" %>
