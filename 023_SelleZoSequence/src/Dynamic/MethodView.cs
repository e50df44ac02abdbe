/*
 * Exposes a MethodInstance's input and output parameters, return value and request and response
 * XML as read-only properties. Each getter passes the wrapped instance's value through, or yields
 * null when the view was built without an instance.
 */
using SelleZo.Sequence.Expressions.Compilation;

namespace SelleZo.Sequence.Dynamic
{
    public sealed class MethodView
    {
        private MethodInstance method;

        /// <summary>
        /// A null argument is accepted and makes every property return null rather than throw.
        /// </summary>
        public MethodView(MethodInstance method)
        {
            this.method = method;
        }

        public MethodParameterCollection In
        {
            get
            {
                if (this.method != null)
                {
                    return this.method.In;
                }

                // Callers cannot tell this null apart from an instance whose own In is null; both
                // read as null.
                return null;
            }
        }

        public MethodParameterCollection Out
        {
            get
            {
                if (this.method != null)
                {
                    return this.method.Out;
                }

                return null;
            }
        }

        [MethodDefinitionExpressionNormalizer]
        public object ReturnValue
        {
            get
            {
                if (this.method != null)
                {
                    return this.method.ReturnValue;
                }

                return null;
            }
        }

        public string RequestXml
        {
            get
            {
                if (this.method != null)
                {
                    return this.method.RequestXml;
                }

                return null;
            }
        }

        public string ResponseXml
        {
            get
            {
                if (this.method != null)
                {
                    return this.method.ResponseXml;
                }

                return null;
            }
        }
    }
}
