using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Remoting.Messaging;
using System.Web;
using System.Xml.Serialization;

namespace SelleZo.Sequence.Web.Services
{
	/// <summary>
	/// Provides an ambient context for the <see cref="WebReferenceDefinition"/> based proxies.
	/// </summary>
	/// <remarks>
	/// <see cref="WebReferenceDefinitionScope"/> is designed to be used in <see langword="using"/> statement.
	/// </remarks>
	public sealed class WebReferenceDefinitionScope : IDisposable
	{
		private const string DataSlotName = "SelleZo.Sequence.Web.Services.WebReferenceDefinitionContext";

		private bool disposed;

		/// <summary>
		/// Initializes a new instance of the <see cref="WebReferenceDefinitionScope"/> with the specified <see cref="WebReferenceDefinition"/> definition.
		/// </summary>
		/// <param name="definition">The <see cref="WebReferenceDefinition"/> definition.</param>
		public WebReferenceDefinitionScope(WebReferenceDefinition definition)
		{
			// The definition is pushed onto the ambient stack for the current request or logical
			// call, so nested scopes stack and Current returns the innermost one.
			PushItem(definition);
		}

		internal static WebReferenceDefinition Current
		{
			get
			{
				Stack<WebReferenceDefinition> stack = GetStack();
				// Returns null when no scope is open, so callers must handle the absence of a
				// definition.
				return stack.Count > 0 ? stack.Peek() : null;
			}
		}

		internal static WebReferenceDefinitionScope Create(WebReferenceDefinition definition)
		{
			return new WebReferenceDefinitionScope(definition);
		}

		/// <summary>
		/// Drops the whole stack from whichever store GetStack used; with HttpContext present the
		/// CallContext slot is not touched.
		/// </summary>
		internal static void Clear()
		{
			if (HttpContext.Current != null)
			{
				HttpContext.Current.Items.Remove(DataSlotName);
			}
			else
			{
				CallContext.FreeNamedDataSlot(DataSlotName);
			}
		}

		/// <summary>
		/// Guarded by the flag so a second Dispose does not pop an outer scope's definition.
		/// </summary>
		void IDisposable.Dispose()
		{
			if (!disposed)
			{
				PopItem();
				disposed = true;
			}
		}

		private static void PushItem(WebReferenceDefinition definition)
		{
			GetStack().Push(definition);
		}

		/// <summary>
		/// Pops the top entry regardless of which scope owns it, so scopes must be disposed in
		/// reverse order of creation.
		/// </summary>
		private static void PopItem()
		{
			Stack<WebReferenceDefinition> stack = GetStack();
			stack.Pop();
			// Removing the empty stack keeps the slot from lingering in the request items or
			// flowing to later logical calls.
			if (stack.Count == 0)
			{
				Clear();
			}
		}

		/// <summary>
		/// Prefers HttpContext items during a web request and falls back to logical CallContext
		/// data elsewhere, creating the stack on first use.
		/// </summary>
		private static Stack<WebReferenceDefinition> GetStack()
		{
			Stack<WebReferenceDefinition> stack = null;
			if (HttpContext.Current != null)
			{
				stack = HttpContext.Current.Items[DataSlotName] as Stack<WebReferenceDefinition>;
				if (stack == null)
				{
					stack = new Stack<WebReferenceDefinition>();
					HttpContext.Current.Items[DataSlotName] = stack;
				}
			}
			else
			{
				stack = CallContext.LogicalGetData(DataSlotName) as Stack<WebReferenceDefinition>;
				// Logical call context data flows to child async calls, so each access works on
				// its own copy of the flowed Stack and pushes in a child are not seen by the parent.
				stack = stack == null
					? new Stack<WebReferenceDefinition>()
					: new Stack<WebReferenceDefinition>(stack.Reverse());
				CallContext.LogicalSetData(DataSlotName, stack);
			}
			return stack;
		}
	}
}
