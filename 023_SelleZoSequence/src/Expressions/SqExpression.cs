using System;
using System.Linq.Expressions;
using System.Text;
using SelleZo.Sequence.Diagnostics;
using SelleZo.Sequence.Expressions.Compilation;

namespace SelleZo.Sequence.Expressions
{
	/// <summary>
	/// An expression of a workflow element: its text (built by <see cref="BuildExpressionString"/>)
	/// in a <see cref="SqExpressionFormat"/>, parsed against the arguments given (workflow,
	/// activity, instances, a <see cref="RuntimeExpression"/> or an
	/// <see cref="ExpressionParseContext"/>) and compiled once for the invocations.
	/// </summary>
	[Serializable]
	public abstract class SqExpression : WorkflowElement
	{
		public static readonly SqExpression Empty = new UnParsedExpression(string.Empty, SqExpressionFormat.Object);
		public static readonly SqExpression EmptyString = new UnParsedExpression(string.Empty, SqExpressionFormat.String);

		[NonSerialized] private Func<object[], object> compiled;

		protected SqExpression()
		{
		}

		protected internal abstract SqExpressionFormat Format { get; }

		protected internal abstract void BuildExpressionString(StringBuilder sb);

		public bool IsEmpty
		{
			get { return string.IsNullOrWhiteSpace(ToString()); }
		}

		public static SqExpression Create(string expression, SqExpressionFormat format)
		{
			return new UnParsedExpression(expression, format);
		}

		public static SqExpression Object(string expression)
		{
			return Create(expression, SqExpressionFormat.Object);
		}

		public static SqExpression String(string expression)
		{
			return Create(expression, SqExpressionFormat.String);
		}

		public static SqExpression HtmlString(string expression)
		{
			return Create(expression, SqExpressionFormat.HtmlString);
		}

		public static SqExpression XmlString(string expression)
		{
			return Create(expression, SqExpressionFormat.XmlString);
		}

		public static SqExpression JsonString(string expression)
		{
			return Create(expression, SqExpressionFormat.JsonString);
		}

		/// <summary>
		/// The text of a string expression (as the designer's text boxes hold it); null stays null.
		/// </summary>
		public static implicit operator SqExpression(string expression)
		{
			return expression == null ? null : String(expression);
		}

		public override string ToString()
		{
			var sb = new StringBuilder();
			BuildExpressionString(sb);
			return sb.ToString();
		}

		/// <summary>
		/// The text shown for the expression; the services may resolve what it refers to.
		/// </summary>
		public virtual string ToString(IServiceProvider provider)
		{
			return ToString();
		}

		public LambdaExpression Parse(params object[] args)
		{
			return Parse(null, args);
		}

		/// <summary>
		/// Parses the expression into a lambda over the context's parameters ("rt" first, then the
		/// named parameters), converting the body to resultType unless it is null.
		/// </summary>
		public LambdaExpression Parse(Type resultType, params object[] args)
		{
			var context = ExpressionParseContext.Create(args ?? new object[0]);
			return ExpressionEngine.ParseLambda(resultType, ToString(), Format, context);
		}

		/// <summary>
		/// Parses the expression with its body converted to TResult.
		/// </summary>
		public LambdaExpression Parse<TResult>(params object[] args)
		{
			return Parse(typeof(TResult), args);
		}

		/// <summary>
		/// Parses and compiles the expression; later invocations reuse the compiled form.
		/// </summary>
		public void Compile(params object[] args)
		{
			var context = ExpressionParseContext.Create(args ?? new object[0]);
			var lambda = ExpressionEngine.ParseLambda(null, ToString(), Format, context);
			compiled = ExpressionEngine.CompileLambda(lambda, context);
		}

		public object Invoke(params object[] args)
		{
			args = args ?? new object[0];
			if (compiled == null)
			{
				lock (SyncRoot)
				{
					if (compiled == null)
					{
						Compile(args);
					}
				}
			}

			// A parse context passes on the parameters it was made with.
			if (args.Length == 1 && args[0] is ExpressionParseContext)
			{
				args = new object[] { ((ExpressionParseContext)args[0]).ExpressionParameters };
			}

			return compiled(args);
		}

		/// <summary>
		/// Invokes the expression; a failure is traced and gives null unless throwOnError is set.
		/// </summary>
		public object Invoke(bool throwOnError, params object[] args)
		{
			try
			{
				return Invoke(args);
			}
			catch (Exception ex)
			{
				if (throwOnError)
					throw;

				if (DiagnosticUtility.Runtime.ShouldTraceError)
				{
					DiagnosticUtility.Runtime.TraceErrorData(ex);
				}
				return null;
			}
		}

		/// <summary>
		/// The form the e-mail part calls: evaluated immediately, a failure is thrown to the caller
		/// (as throwOnError); otherwise it is traced and gives null.
		/// </summary>
		public object Invoke(bool immediate, object parameters)
		{
			return Invoke(immediate, new object[] { parameters });
		}

		public T Invoke<T>(bool immediate, object parameters)
		{
			try
			{
				return Invoke<T>(parameters as object[] ?? new object[] { parameters });
			}
			catch (Exception ex)
			{
				if (immediate)
					throw;

				if (DiagnosticUtility.Runtime.ShouldTraceError)
				{
					DiagnosticUtility.Runtime.TraceErrorData(ex);
				}
				return default(T);
			}
		}

		public T Invoke<T>(params object[] args)
		{
			object value = Invoke(args);
			if (value == null || value is DBNull)
				return default(T);
			if (value is T)
				return (T)value;

			var type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
			if (type.IsEnum)
				return (T)Enum.ToObject(type, value);
			return (T)Convert.ChangeType(value, type, System.Globalization.CultureInfo.CurrentCulture);
		}
	}
}
