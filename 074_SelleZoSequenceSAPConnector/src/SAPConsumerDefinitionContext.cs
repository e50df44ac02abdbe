/*
 * Keeps a stack of consumer definitions scoped to the current request or logical call, so code
 * deep in a call chain can read the innermost one through Current. Creating an instance pushes;
 * disposing it pops once, and the storage is removed when the stack empties. Inside an ASP.NET
 * request the stack lives in HttpContext.Items. Otherwise it lives in the logical call context,
 * where each access replaces it with a copy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Remoting.Messaging;
using System.Web;

namespace SelleZo.Sequence.SAPConnector
{
    internal sealed class SAPConsumerDefinitionContext : IDisposable
    {
        #region Constants

        /// <summary>
        /// Key used for both HttpContext.Items and the logical call-context slot.
        /// </summary>
        private const String DataSlotName = "SelleZo.Sequence.ServiceModel.SAPConsumerDefinitionContext";

        #endregion

        #region Instance Construction

        internal SAPConsumerDefinitionContext(SAPConsumerDefinition definition)
        {
            PushItem(definition);
        }

        #endregion


        #region Internal Properties

        /// <summary>
        /// Null when nothing is pushed. Peek gives the latest push, so nested contexts shadow outer
        /// ones. Reading also stores an empty stack when none exists.
        /// </summary>
        internal static SAPConsumerDefinition Current
        {
            get
            {
                Stack<SAPConsumerDefinition> stack = GetStack();
                return (stack.Count > 0) ? stack.Peek() : null;
            }
        }

        #endregion

        #region Internal Static Methods

        internal static SAPConsumerDefinitionContext Create(SAPConsumerDefinition definition)
        {
            return new SAPConsumerDefinitionContext(definition);
        }

        #endregion

        #region IDisposable Members

        private bool disposed = false;

        /// <summary>
        /// Only reachable through IDisposable, as a using block does. The flag makes a second
        /// Dispose a no-op, so one context never pops an outer definition.
        /// </summary>
        void IDisposable.Dispose()
        {
            if (!disposed)
            {
                PopItem();
                disposed = true;
            }
        }

        #endregion

        #region Private Static Methods

        private static void PushItem(SAPConsumerDefinition definition)
        {
            Stack<SAPConsumerDefinition> stack = GetStack();
            stack.Push(definition);
        }

        /// <summary>
        /// Pops whatever is on top, so contexts must be disposed in reverse order of creation;
        /// otherwise the wrong definition is removed.
        /// </summary>
        private static void PopItem()
        {
            Stack<SAPConsumerDefinition> stack = GetStack();
            stack.Pop();

            if (stack.Count == 0)
            {
                RemoveStack();
            }
        }

        private static Stack<SAPConsumerDefinition> GetStack()
        {
            Stack<SAPConsumerDefinition> stack = null;

            if (HttpContext.Current != null)
            {
                stack = HttpContext.Current.Items[DataSlotName] as Stack<SAPConsumerDefinition>;

                if (stack == null)
                {
                    stack = new Stack<SAPConsumerDefinition>();

                    HttpContext.Current.Items[DataSlotName] = stack;
                }
            }
            else
            {
                stack = CallContext.LogicalGetData(DataSlotName) as Stack<SAPConsumerDefinition>;

                // The flowed stack is the same instance in a child async call, so each access
                // works on its own copy and pushes in a child are not seen by the parent.
                stack = stack == null
                    ? new Stack<SAPConsumerDefinition>()
                    : new Stack<SAPConsumerDefinition>(stack.Reverse());
                // Enumerating a Stack yields top first, so Reverse gives bottom-to-top. For A
                // pushed then B, enumeration is B, A, reversal is A, B, and the rebuilt stack
                // keeps B on top. Storing the copy makes the following push or pop act on the
                // stored stack.
                CallContext.LogicalSetData(DataSlotName, stack);
            }

            return stack;
        }

        private static void RemoveStack()
        {
            if (HttpContext.Current != null)
            {
                HttpContext.Current.Items.Remove(DataSlotName);
            }
            else
            {
                // Frees the named slot so a later GetStack starts from an empty stack.
                CallContext.FreeNamedDataSlot(DataSlotName);
            }
        }
        #endregion
    }
}
