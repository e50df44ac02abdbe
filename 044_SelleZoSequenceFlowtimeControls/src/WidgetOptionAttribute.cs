/*
 * Marks a control property as a client widget option under a given name. It carries a compiled
 * delegate that turns the property value into a script literal. Without a method name, the
 * delegate wraps UIExtenstions.JsonObjectSerializer; otherwise it wraps the named static method of
 * the given type.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Web.UI;
using SelleZo.Sequence.Flowtime.Controls;
using SelleZo.Sequence.Web.Utility;

namespace SelleZo.Sequence.Flowtime.Controls
{
    [AttributeUsage(AttributeTargets.Property)]
    public class WidgetOptionAttribute : Attribute
    {
        private string optionName;
        private Func<object, string> renderMethod;

        public WidgetOptionAttribute(string optionName) :
            this(optionName, "JsonObjectSerializer", typeof(UIExtenstions))
        {
        }

        public WidgetOptionAttribute(string optionName, string methodName, Type declaringType)
        {
            this.optionName = optionName;
            // The method must exist and take exactly one parameter, or construction throws. The
            // compiled lambda casts the object argument to that parameter's type and the result to
            // string.
            var method = declaringType.GetMethod(methodName, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
            var argument = method.GetParameters().Single();
            var argumentExpr = Expression.Parameter(typeof(object), "argument");
            var callExpr = Expression.Call(method, Expression.Convert(argumentExpr, argument.ParameterType));
            this.renderMethod = Expression.Lambda<Func<object, string>>(Expression.Convert(callExpr, typeof(string)), argumentExpr).Compile();
        }

        public string OptionName
        {
            get
            {
                return this.optionName;
            }
        }

        public Func<object, string> RenderJSMethod
        {
            get
            {
                return this.renderMethod;
            }
        }
    }
}
