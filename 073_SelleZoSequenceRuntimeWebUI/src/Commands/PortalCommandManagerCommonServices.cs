/*
 * Registers an expression compiler and a URL resolver as command services. The compiler builds one
 * static parse context that declares the variables context, resources and configuration, and
 * treats types from this assembly as well known. Each parsed expression is compiled and wrapped in
 * PortalCompiledExpression, which supplies fresh view objects when run. The URL resolver maps
 * relative URLs through the current page or another handler that can resolve them, and falls back
 * to the input.
 */
using System;
using System.Collections.Generic;
using SelleZo.Sequence.Expressions;
using SelleZo.Sequence.Expressions.Compilation;
using SelleZo.Sequence.Runtime.Web.UI.Commands.Expressions;
using SelleZo.Sequence.Web;
using SelleZo.Sequence.UI.Commands;
using SelleZo.Sequence.Diagnostics;

namespace SelleZo.Sequence.Runtime.Web.UI.Commands
{
    internal class PortalCommandManagerCommonServices : CommandManagerCommonServices
    {
        internal PortalCommandManagerCommonServices()
        {
            AddService( typeof( IExpressionCompiler ), new ClientExpressionCompiler() );
            AddService( typeof( IUrlResolver ), new UrlResolver() );
        }

        private class ClientExpressionCompiler : IExpressionCompiler
        {
            /// <summary>
            /// Shared by all compiler instances and built once in the static constructor. The
            /// ResourceManagerView declared here has no ResourceManager; a manager-backed view is
            /// passed per call by PortalCompiledExpression.
            /// </summary>
            private static ExpressionParseContext parseContext;
            static ClientExpressionCompiler()
            {
                var expressionVariables = new Dictionary<string, object>();
                expressionVariables.Add( "context", new ContextView() );
                expressionVariables.Add( "resources", new ResourceManagerView() );
                expressionVariables.Add( "configuration", new ConfigurationView() ); 
                var expressionParameters = new SqExpressionParameters( null, expressionVariables );

                ClientExpressionCompiler.parseContext = ExpressionParseContext.Create( expressionParameters );
                ClientExpressionCompiler.parseContext.WellKnownTypeFilters.Add( new WellKnownTypeFilter() );
            }

            public ICompiledExpression Compile( String expression, Type resultType, CommandDocumentParseContext context )
            {
                // Parses with the requested result type and compiles to a delegate.
                // PortalCompiledExpression invokes that delegate with null followed by context,
                // resources and configuration views, in the order the variables are added above.
                return new PortalCompiledExpression( SqExpression.Object( expression )
                    .Parse( resultType, parseContext ).Compile() );
            }

            private class WellKnownTypeFilter : IWellKnownTypeFilter
            {
                public Boolean IsWellKnownType( Type type )
                {
                    // Only types defined in the same assembly as ResourceManagerView pass this
                    // filter.
                    return type.Assembly == typeof( ResourceManagerView ).Assembly;
                }
            }
        }

        private class UrlResolver : IUrlResolver
        {
            public String ResolveUrl( string relativeUrl )
            {
                // Null or empty input yields an empty string rather than null.
                if( String.IsNullOrEmpty( relativeUrl ) )
                    return String.Empty;

                var httpContext = System.Web.HttpContext.Current;

                if( httpContext != null )
                {
                    // Page.ResolveUrl is tried first; any other handler that implements
                    // IUrlResolutionService resolves through ResolveClientUrl.
                    var page = httpContext.Handler as System.Web.UI.Page;
                    if( page != null )
                        return page.ResolveUrl( relativeUrl );

                    var urlResolutionService = httpContext.Handler as System.Web.UI.IUrlResolutionService;
                    if( urlResolutionService != null )
                        return urlResolutionService.ResolveClientUrl( relativeUrl );
                }

                // Outside a request, or under a handler that can do neither, the URL comes back
                // unchanged.
                return relativeUrl;
            }
        }
    }
}
