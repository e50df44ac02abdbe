/*
 * Declares evaluating an expression string, optionally against a data item and named parameters,
 * with the result typed generically, by Type or left as object; a helper holds a settable data
 * item.
 */
using System;
using System.Collections.Generic;

namespace SelleZo.Sequence.Linq;

public interface IExpressionEvaluator
{
	T Evaluate<T>(string expression);
	T Evaluate<T>(string expression, object dataItem, IDictionary<string, object> parameters);
	object Evaluate(string expression);
	object Evaluate(string expression, Type resultType);
	object Evaluate(string expression, object dataItem, IDictionary<string, object> parameters);
	object Evaluate(string expression, object dataItem, IDictionary<string, object> parameters, Type resultType);
}

interface IExpressionEvaluatorHelper
{
	object DataItem
	{
		get;
		set;
	}
}
