using System;
using System.Collections.Generic;
using SelleZo.Sequence.Expressions.Compilation;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.ComponentModel
{
	/// <summary>
	/// State shared by the validators of one validation run: the service provider, the errors
	/// found, the stack of source names and the stack of expression parse contexts.
	/// </summary>
	public sealed class ValidationContext
	{
		private Stack<string> sources;
		private Stack<ExpressionParseContext> expressionContextStack;
		private ValidationOptions options;
		private IServiceProvider provider;
		private ValidationErrorCollection errors;
		private System.Collections.IDictionary state;

		public ValidationContext(IServiceProvider provider) :
			this(provider, new ValidationErrorCollection())
		{
		}

		public ValidationContext(IServiceProvider provider, ValidationErrorCollection errors)
		{
			Guard.ArgumentNotNull("provider", provider);
			Guard.ArgumentNotNull("errors", errors);

			this.provider = provider;
			this.errors = errors;
		}

		/// <summary>
		/// The innermost source; empty when none was pushed.
		/// </summary>
		public string CurrentSource
		{
			get { return Sources.Count > 0 ? sources.Peek() : string.Empty; }
		}

		/// <summary>
		/// All sources joined with '.', outermost first.
		/// </summary>
		public string SourceFullPath
		{
			get
			{
				var items = Sources.ToArray();
				Array.Reverse(items);
				return String.Join(".", items);
			}
		}

		public Stack<string> Sources
		{
			get
			{
				if (sources == null)
				{
					sources = new Stack<string>();
				}
				return sources;
			}
		}

		/// <summary>
		/// Values that a validator shares with the validators of the members it contains (e.g. the
		/// model namespace); a missing key reads as null.
		/// </summary>
		public System.Collections.IDictionary State
		{
			get { return state ?? (state = new System.Collections.Hashtable()); }
		}

		/// <summary>
		/// The expression parse context in use: the top of <see cref="ExpressionContextStack"/>, or null.
		/// </summary>
		public ExpressionParseContext ExpressionContext
		{
			get { return expressionContextStack != null && expressionContextStack.Count > 0 ? expressionContextStack.Peek() : null; }
		}

		public Stack<ExpressionParseContext> ExpressionContextStack
		{
			get
			{
				if (expressionContextStack == null)
				{
					expressionContextStack = new Stack<ExpressionParseContext>();
				}
				return expressionContextStack;
			}
		}

		public ValidationOptions Options
		{
			get
			{
				if (options == null)
				{
					options = new ValidationOptions();
				}
				return options;
			}
		}

		public IServiceProvider Provider
		{
			get { return provider; }
		}

		public ValidationErrorCollection Errors
		{
			get { return errors; }
		}
	}
}
