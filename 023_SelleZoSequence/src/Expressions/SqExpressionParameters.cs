namespace SelleZo.Sequence.Expressions
{
	using System;
	using System.Collections.Generic;

	/// <summary>
	/// Represents a set of parameters that are passed to an evaluated expression.
	/// </summary>
	/// <remarks>
	/// Please do not use this class directly as it is designed for internal Sequence purposes only.
	/// </remarks>
	public sealed class SqExpressionParameters
	{
		private readonly RuntimeExpression runtimeExpression;
		private readonly IDictionary<string, object> namedParameters;

		private Func<SqExpressionParameters, Compilation.ExpressionParseContext> expressionParseContextFactory;

		/// <summary>
		/// Initializes the new instance of the <see cref="SqExpressionParameters"/> class.
		/// </summary>
		public SqExpressionParameters()
			: this(null, null)
		{
		}

		/// <summary>
		/// Initializes the new instance of the <see cref="SqExpressionParameters"/> class using the specified <see cref="RuntimeExpression"/> object.
		/// </summary>
		/// <param name="runtimeExpression">An instance of the <see cref="RuntimeExpression"/> object.</param>
		public SqExpressionParameters(RuntimeExpression runtimeExpression)
			: this(runtimeExpression, null)
		{
		}

		/// <summary>
		/// Initializes the new instance of the <see cref="SqExpressionParameters"/> class using the specified named parameters.
		/// </summary>		
		/// <param name="namedParameters">A collection of named parameters.</param>
		public SqExpressionParameters(IDictionary<string, object> namedParameters)
			: this(null, namedParameters)
		{
		}

		/// <summary>
		/// Initializes the new instance of the <see cref="SqExpressionParameters"/> class using the specified <see cref="RuntimeExpression"/> object and named parameters.
		/// </summary>
		/// <param name="runtimeExpression">An instance of the <see cref="RuntimeExpression"/> object.</param>
		/// <param name="namedParameters">A collection of named parameters.</param>
		public SqExpressionParameters(RuntimeExpression runtimeExpression, IDictionary<string, object> namedParameters)
		{
			// Never null: when none is given, a fresh RuntimeExpression is created, so Values[0]
			// is always set.
			this.runtimeExpression = runtimeExpression ?? RuntimeExpression.Create();
			// Kept by reference and not copied, so later changes to the dictionary show up in
			// Values.
			this.namedParameters = namedParameters;
		}		

		/// <summary>
		/// Gets a <see cref="RuntimeExpression"/> object.
		/// </summary>
		public RuntimeExpression RuntimeExpression
		{
			get { return this.runtimeExpression; }
		}

		/// <summary>
		/// Gets a collection of named parameters.
		/// </summary>
		public IDictionary<string, object> NamedParameters
		{
			get { return this.namedParameters; }
		}

		internal object[] Values
		{
			get
			{
				// The order is RuntimeExpression first, then the named values in dictionary
				// enumeration order. For example, two named parameters give a 3-element array, and
				// compiled expressions depend on that order.
				if (this.namedParameters != null && this.namedParameters.Count > 0)
				{
					object[] values = new object[1 + this.namedParameters.Count];

					values[0] = this.runtimeExpression;
					this.namedParameters.Values.CopyTo(values, 1);

					return values;
				}

				// With null or empty named parameters, only the runtime expression is passed.
				return new object[] { this.runtimeExpression };
			}
		}

		internal Func<SqExpressionParameters, Compilation.ExpressionParseContext> ExpressionParseContextFactory
		{
			get { return this.expressionParseContextFactory; }
			set { this.expressionParseContextFactory = value; }
		}

		internal static SqExpressionParameters Create(params object[] args)
		{
			// A single SqExpressionParameters argument is passed through as it is, so existing
			// parameters are not wrapped a second time.
			if (args.Length == 1 && (args[0] is SqExpressionParameters))
			{
				return (SqExpressionParameters)args[0];
			}

			return new SqExpressionParameters(Expressions.RuntimeExpression.Create(args));
		}
	}
}
