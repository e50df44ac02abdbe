// Stand-in for the web control library's client framework script (web resource
// "SelleZo.Rad.Web.UI.Common.Core.js" of SelleZo.Rad.Web.UI), which the repository doesn't hold: the pages' script
// managers reference it by name (046's RegisterRadScriptReferences, 022's CompositeScriptManager), so 022 embeds this
// file under that name. It defines only the namespace the controls' scripts use.
var SelleZo = SelleZo || {};
SelleZo.Rad = SelleZo.Rad || {};
SelleZo.Rad.Web = SelleZo.Rad.Web || {};
SelleZo.Rad.Web.UI = SelleZo.Rad.Web.UI || {};
