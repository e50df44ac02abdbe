/*
 * Exposes web.config appSettings to compiled expressions. The attribute on ConfigurationView turns
 * a member access on an instance into a call to the non-public GetValue, with the member name as a
 * constant. The setting is then read by key each time the expression runs.
 */
using System;
using System.Linq.Expressions;
using System.Reflection;
using System.Web.Configuration;
using SelleZo.Sequence.Expressions.Compilation;

namespace SelleZo.Sequence.Runtime.Web.UI.Commands.Expressions
{
    [ConfigurationViewCustomMemberProviderAttribute]
    public sealed class ConfigurationView
    {
        public ConfigurationView()
        {
        }
        internal object GetValue(string name)
        {
            // A key that is absent from appSettings yields null.
            return WebConfigurationManager.AppSettings[name];
        }
    }

    internal sealed class ConfigurationViewCustomMemberProviderAttribute : CustomMemberProviderAttribute
    {
        /// <summary>
        /// Looked up once through reflection. GetValue is internal, so the Instance and NonPublic
        /// flags are both needed; if GetValue is renamed, GetMethod returns null.
        /// </summary>
        private static MethodInfo getCommandMethodInfo = typeof( ConfigurationView ).GetMethod( "GetValue", BindingFlags.Instance | BindingFlags.NonPublic );

        public override Expression GetMember( String memberName, Expression instance, ExpressionParseContext context )
        {
            return Expression.Call( instance, getCommandMethodInfo, new Expression[] { Expression.Constant( memberName ) } );
        }
    }
}
