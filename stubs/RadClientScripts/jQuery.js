// Stand-in for the web control library's jQuery web resource ("SelleZo.Rad.Web.UI.Common.jQuery.js" of
// SelleZo.Rad.Web.UI), which the repository doesn't hold: the pages' script managers reference it by name, so 022
// embeds this file under that name. The sites' own "~/Shared Resources/js/jQuery/jQueryInclude.js" follows it.
