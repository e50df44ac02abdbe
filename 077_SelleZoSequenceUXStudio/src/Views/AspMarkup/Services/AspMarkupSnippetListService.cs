/*
 * Resolves, for a form designer compatibility level, the snippet list service, its HTTP handler
 * URL and its select-snippet URL. Each enum overload turns the level into its name and delegates
 * to the matching string overload. The string overload maps that name to a service name and hands
 * it to SnippetListService.
 */
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Design.Web.UI.CodeEditor;
using SelleZo.Sequence.Forms.Core;

namespace SelleZo.Sequence.UXStudio.Views.AspMarkup.Services
{
    internal sealed class AspMarkupSnippetListService
    {
        internal static ISnippetListService GetSnippetListService(FormViewTemplateCompatibilityLevel compatibility)
        {
            return GetSnippetListService(compatibility.ToString());
        }

        internal static ISnippetListService GetSnippetListService(string compatibility)
        {
            return SnippetListService.GetSnippetListService(GetSnippetListServiceName(compatibility));
        }

        internal static string GetSnippetsHttpHandlerUrl(FormViewTemplateCompatibilityLevel compatibility)
        {
            return GetSnippetsHttpHandlerUrl(compatibility.ToString());
        }

        internal static string GetSnippetsHttpHandlerUrl(string compatibility)
        {
            return SnippetListService.GetSnippetListHttpHandlerUrl(GetSnippetListServiceName(compatibility),
                "html,javascript,css,sqcsharp");
        }

        internal static object GetSelectSnippetUrl(FormViewTemplateCompatibilityLevel compatibility)
        {
            return GetSelectSnippetUrl(compatibility.ToString());
        }

        internal static object GetSelectSnippetUrl(string compatibility)
        {
            return SnippetListService.GetSelectSnippetUrl(GetSnippetListServiceName(compatibility));
        }

        /// <summary>
        /// V7 keeps the base name, and any other value is appended after a dot, so "V8" gives
        /// "Sequence.AspMarkupFormSnippets.V8". A null value is not "V7", and string concatenation
        /// treats it as empty, giving the base name with a trailing dot.
        /// </summary>
        private static string GetSnippetListServiceName(string compatibility)
        {
            string name = "Sequence.AspMarkupFormSnippets";
            if (compatibility != "V7")
            {
                name = name + "." + compatibility;
            }

            return name;
        }
    }
}
