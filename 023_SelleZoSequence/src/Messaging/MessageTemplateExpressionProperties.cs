/*
 * Exposes message values to template expressions through a read-only dictionary wrapper, alongside
 * view types for one-click action commands. Every mutating member throws, and reads pass to the
 * wrapped dictionary. The indexer's getter carries a normalizer attribute that registers the view
 * types with the parse context. It also converts a lookup with a constant string key to the type
 * listed in PropertiesTable, so expressions see typed values instead of object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Resources;
using SelleZo.Sequence.Expressions.Compilation;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Messaging
{
	/// <summary>
	/// Immutable after construction, since every setter is private.
	/// </summary>
	public class MessageOneClickActionCommandView
	{
		public MessageOneClickActionCommandView(string alias, string description, string link)
		{
			this.Alias = alias;
			this.Description = description;
			this.Link = link;
		}

		public string Alias { get; private set; }

		public string Description { get; private set; }

		public string Link { get; private set; }
	}

	[WellKnownType(typeof(MessageOneClickActionCommandView))]
	public sealed class MessageOneClickActionCommandViewEnumerable : IEnumerable<MessageOneClickActionCommandView>
	{
		private IEnumerable<MessageOneClickActionCommandView> commands;
		/// <summary>
		/// Stores the sequence as given; each enumeration goes back to it, so a lazy sequence is
		/// evaluated again every time.
		/// </summary>
		public MessageOneClickActionCommandViewEnumerable(IEnumerable<MessageOneClickActionCommandView> commands)
		{
			this.commands = commands;
		}

		public IEnumerator<MessageOneClickActionCommandView> GetEnumerator()
		{
			return commands.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}

	public class MessageOneClickActionView
	{
		/// <summary>
		/// Wraps the given commands so they are exposed through the enumerable type marked as
		/// well-known.
		/// </summary>
		public MessageOneClickActionView(IEnumerable<MessageOneClickActionCommandView> commands)
		{
			this.commands = new MessageOneClickActionCommandViewEnumerable(commands);
		}

		[WellKnownType(typeof(MessageOneClickActionCommandView))]
		public MessageOneClickActionCommandViewEnumerable Commands
		{
			get { return commands; }
		}

		MessageOneClickActionCommandViewEnumerable commands;
	}

	[System.ComponentModel.Designer("SelleZo.Sequence.Design.Web.UI.Messaging.MessageTemplateExpressionPropertiesTreeDesigner, SelleZo.Sequence.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1"
		, "SelleZo.Sequence.Design.Expressions.IExpressionTreeDesigner, SelleZo.Sequence.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1")]
	sealed class MessageTemplateExpressionProperties : IDictionary<string, object>
	{
		/// <summary>
		/// Wrapped dictionary that every read member forwards to; it is never replaced after
		/// construction.
		/// </summary>
		readonly IDictionary<string, object> innerDictionary;

		internal MessageTemplateExpressionProperties()
		{ }

		internal MessageTemplateExpressionProperties(IDictionary<string, object> values)
		{
			this.innerDictionary = values;
		}

		#region IDictionary<string, object> Members

		/// <summary>
		/// Adding, removing, clearing and the indexer's setter all throw; the only content is what
		/// the constructor was given.
		/// </summary>
		public void Add(string key, object value)
		{
			throw ThrowUtil.NotSupportedException();
		}

		public bool ContainsKey(string key)
		{
			return innerDictionary.ContainsKey(key);
		}

		public ICollection<string> Keys
		{
			get { return innerDictionary.Keys; }
		}

		public bool Remove(string key)
		{
			throw ThrowUtil.NotSupportedException();
		}

		public bool TryGetValue(string key, out object value)
		{
			return innerDictionary.TryGetValue(key, out value);
		}

		public ICollection<object> Values
		{
			get { return innerDictionary.Values; }
		}

		class MessageTemplateExpressionNormalizationAttribute : ExpressionNormalizerAttribute
		{
			/// <summary>
			/// Applies to expressions that use the indexer getter. For example, a call for
			/// properties["isHtmlBody"] with a constant string key becomes that call converted to
			/// bool. A key missing from PropertiesTable throws, and a non-constant key leaves the
			/// expression typed as object.
			/// </summary>
			public override Expression Normalize(Expression expression, ExpressionParseContext context)
			{
				context.WellKnownTypes.Add(typeof(MessageOneClickActionView));
				context.WellKnownTypes.Add(typeof(MessageOneClickActionCommandViewEnumerable));
				context.WellKnownTypes.Add(typeof(MessageOneClickActionCommandView));

				var methodCallExp = expression as MethodCallExpression;
				if ((methodCallExp != null) && (methodCallExp.Arguments.Count > 0) && (methodCallExp.Arguments[0].NodeType == ExpressionType.Constant)
					&& (methodCallExp.Arguments[0].Type == typeof(string)))
				{
					string key = (string)((ConstantExpression)methodCallExp.Arguments[0]).Value;
					Type type;
					// PropertiesTable ignores case, so "SUBJECT" resolves to string just as
					// "subject" does.
					if (!PropertiesTable.TryGetValue(key, out type))
						throw ThrowUtil.ItemDoesNotExist(string.Format(Rs.ExMessageTemplateNotFound, key));

					return Expression.Convert(expression, type);
				}

				return expression;
			}
		}

		public object this[string key]
		{
			[MessageTemplateExpressionNormalization]
			get
			{
				// A missing key yields null rather than throwing, because TryGetValue leaves the
				// default in its out value.
				object value;
				innerDictionary.TryGetValue(key, out value);
				return value;
			}
			set
			{
				throw ThrowUtil.NotSupportedException();
			}
		}

		#endregion

		#region ICollection<KeyValuePair<string,object>> Members

		/// <summary>
		/// Declared type of each key for the normalizer. A missing key reads as null, and
		/// converting null to a non-nullable type such as bool or DateTime fails at evaluation, so
		/// those keys need values in the wrapped dictionary.
		/// </summary>
		internal readonly static Dictionary<string, Type> PropertiesTable = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase)
			{
				{ "subject", typeof(string) },
				{ "body", typeof(string) },
				{ "isHtmlBody", typeof(bool) },
				{ "isDelegateeMessage", typeof(bool) },
				{ "from", typeof(string) },
				{ "recipient", typeof(string) },
				{ "originalRecipient", typeof(string) },
				{ "date", typeof(DateTime) },
				{ "duedate", typeof(DateTime?) },
				{ "actionUrl", typeof(string) },
				{ "hyperlink", typeof(string) },
				{ "workflowInstanceId", typeof(long?) },
				{ "workflowId", typeof(Guid?) },
				{ "workflowName", typeof(string) },
				{ "workflowAlias", typeof(string) },
				{ "activeWorkflowAlias", typeof(string) },
				{ "activityInstanceId", typeof(long?) },
				{ "activityId", typeof(Guid?) },
				{ "activityName", typeof(string) },
				{ "activityAlias", typeof(string) },
				{ "customType", typeof(Guid) },
				{ "oneClickAction", typeof(MessageOneClickActionView) },
				{ "delegator", typeof(string) },
				{ "delegatee", typeof(string) }
			};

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
			return innerDictionary.Contains(item);
		}

		public void CopyTo(KeyValuePair<string, object>[] array, int arrayIndex)
		{
			innerDictionary.CopyTo(array, arrayIndex);
		}

		public int Count
		{
			get { return innerDictionary.Count; }
		}

		/// <summary>
		/// Always true, matching the throwing mutators.
		/// </summary>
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
			return innerDictionary.GetEnumerator();
		}

		#endregion

		#region IEnumerable Members

		IEnumerator IEnumerable.GetEnumerator()
		{
			return innerDictionary.GetEnumerator();
		}

		#endregion
	}
}
