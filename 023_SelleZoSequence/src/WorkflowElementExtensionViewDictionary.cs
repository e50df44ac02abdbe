/*
 * Exposes an owner's extension views as a read-only dictionary keyed by extension name. The
 * indexer asks the owner's extension collection on every read, returns that extension's view and
 * lets subclasses initialize it. The remaining read members use a case-insensitive snapshot built
 * once, on first use, from every extension whose view is not null. Every mutating member throws
 * NotSupportedException. A nested attribute on the indexer getter rewrites expressions that call
 * the indexer with a constant name, so that they carry the view's runtime type.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq.Expressions;
using SelleZo.Sequence.Expressions.Compilation;
using System.ComponentModel;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence
{
	[DebuggerTypeProxy(typeof(StringObjectDictionaryDebugView))]
	[System.ComponentModel.Designer("SelleZo.Sequence.Design.Expressions.WorkflowElementExtensionExpressionTreeDesigner, SelleZo.Sequence.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1", "SelleZo.Sequence.Design.Expressions.IExpressionTreeDesigner, SelleZo.Sequence.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1")]
	abstract class WorkflowElementExtensionViewDictionary : IDictionary<string, object>
	{
		IExtensibleWorkflowElement owner;
		IDictionary<string, object> innerDictionary;

		public WorkflowElementExtensionViewDictionary(IExtensibleWorkflowElement owner)
		{
			this.owner = owner;
		}

		public object this[string name]
		{
			[WorkflowElementExtensionViewDictionaryExpressionNormalizer]
			get
			{
				// The indexer bypasses the snapshot, so it sees extensions added after the
				// snapshot was built.
				var view = Get(name);

				if (view != null)
					InitializeView(view);

				return view;
			}
			set { throw ThrowUtil.NotSupportedException(); }
		}

		protected virtual void InitializeView(object view)
		{ }

		object Get(string name)
		{
			var extension = owner.Extensions.Find(name);

			if (extension != null)
				return extension.GetView();

			// An unknown name throws here. An extension whose view is null returns null from the
			// indexer, yet it never appears in the snapshot that TryGetValue and ContainsKey use.
			throw ThrowUtil.WorkflowElementExtensionDoesNotExist(name);
		}

		#region Private classes

		class WorkflowElementExtensionViewDictionaryExpressionNormalizerAttribute : ExpressionNormalizerAttribute
		{
			public override Expression Normalize(Expression expression, ExpressionParseContext context)
			{
				MethodCallExpression call = expression as MethodCallExpression;

				// Only method calls typed as object are candidates for rewriting; any other
				// expression is returned unchanged.
				if (call != null && expression.Type == typeof(object))
				{
					IExtensibleWorkflowElement owner = context.Scope.Find(expression, typeof(IExtensibleWorkflowElement)) as IExtensibleWorkflowElement;
					// Rewriting needs an owner in scope and a constant string as first argument; a
					// name computed at run time leaves the call untouched.
					if (owner != null && call.Arguments.Count > 0 && call.Arguments[0].NodeType == ExpressionType.Constant && call.Arguments[0].Type == typeof(string))
					{
						string name = (string)((ConstantExpression)call.Arguments[0]).Value;
						IWorkflowElementExtension extension = owner.Extensions.Find(name);

						if (extension != null)
						{
							object view = extension.GetView();
							if (view != null)
							{
								Type viewType = view.GetType();

								// The object result is cast to the view's runtime type, which is
								// registered as well known. The extension is recorded in scope
								// against the new expression.
								expression = Expression.Convert(expression, viewType);
								context.WellKnownTypes.Add(viewType);
								context.Scope.Add(expression, typeof(IWorkflowElementExtension), extension);
							}
						}
						else
						{
							// An unknown constant name fails when the expression is normalized,
							// not later when it is evaluated.
							throw ThrowUtil.WorkflowElementExtensionDoesNotExist(name);
						}
					}
				}

				return expression;
			}
		}
		#endregion

		#region IDictionary<string,object> Members

		public void Add(string key, object value)
		{
			throw ThrowUtil.NotSupportedException();
		}

		public bool ContainsKey(string key)
		{
			EnsureDictionary();
			return this.innerDictionary.ContainsKey(key);
		}

		public ICollection<string> Keys
		{
			get
			{
				EnsureDictionary();
				return this.innerDictionary.Keys;
			}
		}

		public bool Remove(string key)
		{
			throw ThrowUtil.NotSupportedException();
		}

		public bool TryGetValue(string key, out object value)
		{
			EnsureDictionary();
			return this.innerDictionary.TryGetValue(key, out value);
		}

		public ICollection<object> Values
		{
			get
			{
				EnsureDictionary();
				return this.innerDictionary.Values;
			}
		}

		#endregion

		#region ICollection<KeyValuePair<string,object>> Members

		public void Add(KeyValuePair<string, object> item)
		{
			throw ThrowUtil.NotSupportedException();
		}

		public void Clear()
		{
			throw ThrowUtil.NotSupportedException();
		}

		public bool Contains(KeyValuePair<string, object> item)
		{
			EnsureDictionary();
			return this.innerDictionary.Contains(item);
		}

		public void CopyTo(KeyValuePair<string, object>[] array, int arrayIndex)
		{
			EnsureDictionary();
			this.innerDictionary.CopyTo(array, arrayIndex);
		}

		public int Count
		{
			get
			{
				EnsureDictionary();
				return this.innerDictionary.Count;
			}
		}

		public bool IsReadOnly
		{
			get { return true; }
		}

		public bool Remove(KeyValuePair<string, object> item)
		{
			throw ThrowUtil.NotSupportedException();
		}

		#endregion

		#region IEnumerable<KeyValuePair<string,object>> Members

		public IEnumerator<KeyValuePair<string, object>> GetEnumerator()
		{
			EnsureDictionary();
			return this.innerDictionary.GetEnumerator();
		}

		#endregion

		#region IEnumerable Members

		IEnumerator IEnumerable.GetEnumerator()
		{
			EnsureDictionary();
			return this.innerDictionary.GetEnumerator();
		}

		#endregion

		void EnsureDictionary()
		{
			if (this.innerDictionary == null)
			{
				// Case-insensitive keys match the OrdinalIgnoreCase lookup of the extension
				// collection's Find. The snapshot is never rebuilt, so later changes to the
				// extensions are not reflected here.
				this.innerDictionary = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

				foreach (IWorkflowElementExtension extension in this.owner.Extensions)
				{
					object view = extension.GetView();
					if (view != null)
					{
						// Assigning through the indexer means that when two extensions share a
						// name, the later one's view wins.
						this.innerDictionary[extension.Name] = view;
					}
				}
			}
		}
	}
}
