/*
 * Lets expressions read the exception an ErrorHandlerActivity stored. Exception loads lazily:
 * first from the field, then from an item named "Exception" held by the base view. Failing both,
 * it parses fldExceptionXml from the last row of the view's Data and stores the result back as
 * that item for later reads.
 */
using System;

using SelleZo.Sequence.Data;

using SelleZo.Sequence.Expressions;
using SelleZo.Sequence.Expressions.Compilation;

using System.ComponentModel;
using System.ComponentModel.Design;
using SelleZo.Sequence.Diagnostics;

namespace SelleZo.Sequence.Activities
{
    [ExpressionDefaultMember("Exception")]
    [Designer("SelleZo.Sequence.Design.Expressions.ErrorHandlerActivityExpressionTreeDesigner, SelleZo.Sequence.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1", "SelleZo.Sequence.Design.Expressions.IExpressionTreeDesigner, SelleZo.Sequence.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1")]
    public sealed class ErrorHandlerActivityView : DataBoundActivityView
    {
        #region Fields

        private ErrorHandlerActivity activity;
        private ExceptionView exception;

        #endregion

        #region Constructors

        internal ErrorHandlerActivityView(ErrorHandlerActivity activity)
            : base(activity)
        {
            this.activity = activity;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Reading this runs the same load as Exception, so it is false when no rows exist yet.
        /// </summary>
        public bool HasException
        {
            get
            {
                return this.Exception != null;
            }
        }

        public Diagnostics.ExceptionView Exception
        {
            get
            {
                EnsureException();
                return exception;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Nothing is cached when Data is null or empty, so each call repeats the item lookup and
        /// data check until a row appears.
        /// </summary>
        private void EnsureException()
        {
            if (exception == null)
            {
                exception = GetItem<ExceptionView>("Exception");
                if (exception == null)
                {
                    //Preload data
                    DbTableDataView data = Data;
                    if (data != null && data.Count > 0 )
                    {
                        // Get last persisted exception data
                        string exceptionXml = data[data.Count - 1][ErrorHandlerTableParameters.ExceptionXmlFieldName] as string;
                        // Only the last row in Data order is used; with three rows, index 2 is
                        // read.
                        exception = ExceptionView.FromXml(exceptionXml);
                        SetItem("Exception", exception);
                    }
                }
            }
        }

        #endregion
    }
}
