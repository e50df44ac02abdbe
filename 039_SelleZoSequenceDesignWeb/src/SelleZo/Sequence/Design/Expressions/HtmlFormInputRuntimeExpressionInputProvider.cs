/*
 * Supplies runtime expression input by creating an HtmlFormInputDictionary, resolved by its
 * assembly-qualified name through reflection, so this assembly holds no compile-time reference to
 * it. When the type cannot be resolved, GetInput returns null.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.SqlClient;
using SelleZo.Sequence.Design.Data.DbAccessLayer;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Design.Expressions;

namespace SelleZo.Sequence.Design.Expressions
{
    public class HtmlFormInputRuntimeExpressionInputProvider : IRuntimeExpressionInputProvider
    {
        #region IRuntimeExpressionInputProvider Members
        public System.Collections.Generic.IDictionary<string, object> GetInput()
        {
            // This Type.GetType overload returns null rather than throwing when the type or its
            // assembly cannot be found.
            Type htmlFormInputDictionaryType = Type.GetType("SelleZo.Sequence.Forms.HtmlView.HtmlFormInputDictionary, SelleZo.Sequence.Forms.HtmlView, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1");
            if (htmlFormInputDictionaryType != null)
            {
                // A new instance is created on each call. The type needs a public parameterless
                // constructor and must implement IDictionary<string, object>, or the cast fails.
                return (IDictionary<string, object>)Activator.CreateInstance(htmlFormInputDictionaryType);
            }
            return null;
        }
        #endregion
    }
}
