/*
 * Event data that carries an object array set by a handler; ColumnsArguments stays null until a
 * handler assigns it.
 */
using System;

namespace SelleZo.Sequence.Flowtime.Services.Views
{
    public sealed class RetrieveColumnsArgumentsEventArgs : EventArgs
    {
        private object[] columnsArguments;

        public RetrieveColumnsArgumentsEventArgs()
        {
        }

        public object[] ColumnsArguments
        {
            get
            {
                return columnsArguments;
            }
            set
            {
                columnsArguments = value;
            }
        }
    }
}
