/*
 * Event data with an array of runtime arguments that handlers can set; it starts out null.
 */
namespace SelleZo.Sequence.Design.Web.UI.Expressions
{
    using System;

    public sealed class RetrieveExpressionArgumentsEventArgs : EventArgs
    {
        object[] runtimeArguments;
        
        public RetrieveExpressionArgumentsEventArgs()
        {
        }

        public object[] RuntimeArguments
        {
            get { return runtimeArguments; }
            set { runtimeArguments = value; }
        }
    }
}
