/*
 * Supplies two services to the command manager: an expression compiler that turns expression
 * strings into delegates over item, resources and context variables, and a URL resolver. The
 * compiler parses every expression against one static parse context shared by all instances. The
 * resolver uses the current handler's resolution service when there is one, and otherwise maps
 * app-relative paths itself.
 */
namespace SelleZo.Sequence.Flowtime.Services.Commands
{
    using System;
    using System.Collections.Generic;
    using System.Web;
    using System.Web.UI;

    using SelleZo.Sequence.Expressions;
    using SelleZo.Sequence.Expressions.Compilation;
    using SelleZo.Sequence.Flowtime.Services.Commands.Expressions;
    using SelleZo.Sequence.UI.Commands;

    internal class FlowtimeCommandManagerCommonServices : CommandManagerCommonServices
    {
        internal FlowtimeCommandManagerCommonServices()
        {
            this.AddService(typeof(IExpressionCompiler), new ClientExpressionCompiler());
            this.AddService(typeof(IUrlResolver), new UrlResolver());
        }

        private class ClientExpressionCompiler : IExpressionCompiler
        {
            private class WellKnownTypeFilter : IWellKnownTypeFilter
            {
                public bool IsWellKnownType(Type type)
                {
                    // Types from the assembly that defines ResourceManagerView or DataItemView
                    // count as well known to the parser.
                    return type.Assembly == typeof(ResourceManagerView).Assembly || type.Assembly == typeof(DataItemView).Assembly;
                }
            }

            private static ExpressionParseContext parseContext;

            static ClientExpressionCompiler()
            {
                // Expressions refer to the three views by the names item, resources and context;
                // FlowtimeCompiledExpression supplies their instances at invoke time.
                var declaredVariables = new Dictionary<string, object>(3);
                declaredVariables["item"] = new DataItemView();
                declaredVariables["resources"] = new ResourceManagerView();
                declaredVariables["context"] = new ContextView();

                var parameters = new SqExpressionParameters(null, declaredVariables);

                parseContext = ExpressionParseContext.Create(parameters);

                parseContext.WellKnownTypeFilters.Add(new WellKnownTypeFilter());
            }
            
            public ICompiledExpression Compile(string expression, Type resultType, CommandDocumentParseContext context)
            {
                var sqExpression = SqExpression.Object(expression);
                var function = sqExpression.Parse(resultType, parseContext).Compile();

                return new FlowtimeCompiledExpression(function);
            }
        }

        private class UrlResolver : IUrlResolver
        {
            public string ResolveUrl(string relativeUrl)
            {
                // Null and empty input both give an empty string.
                if (string.IsNullOrEmpty(relativeUrl))
                {
                    return string.Empty;
                }

                HttpContext context = HttpContext.Current;

                if (context != null)
                {
                    // A handler that implements IUrlResolutionService, such as a page, resolves
                    // the URL itself, and the manual mapping below is skipped.
                    IUrlResolutionService resolutionService = context.Handler as IUrlResolutionService;
                    if (resolutionService != null)
                    {
                        return resolutionService.ResolveClientUrl(relativeUrl);
                    }
                }

                // Only the path before the first '?' is rewritten; splitting on every '?' and
                // joining with '?' again puts any later ones back unchanged. For example, with the
                // application at /app, ~/a.aspx?x=1 becomes /app/a.aspx?x=1.
                string[] urlParts = relativeUrl.Split('?');

                if (!urlParts[0].StartsWith("http://") && !urlParts[0].StartsWith("https://"))
                {
                    urlParts[0] = VirtualPathUtility.IsAppRelative(urlParts[0]) ? VirtualPathUtility.ToAbsolute(urlParts[0]) : urlParts[0];
                }

                return string.Join("?", urlParts);
            }
        }
    }
}
