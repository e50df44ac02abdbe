using System;
using SelleZo.Sequence.Hosting;
using System.Collections.Generic;
using System.Collections;
using System.Runtime.Remoting.Messaging;

namespace SelleZo.Sequence.Data.Modeling
{
    /// <summary>
    /// Tracks the entity type that is in scope for the current call context.
    /// Scopes nest; disposing a scope restores the previous one.
    /// </summary>
    internal sealed class EntityTypeScope : IDisposable
    {
        /// <summary>
        /// Slot name shared by push, pop and clear; changing it orphans any stack already stored
        /// under the old name.
        /// </summary>
        private const string DataSlotName = "SelleZo.Sequence.Linq.EntityDataRowScope";

        /// <summary>
        /// Guards against a second Dispose popping an outer scope's entry.
        /// </summary>
        private bool disposed = false;

        /// <summary>
        /// Initializes a new instance of the <see cref="EntityTypeScope"/> class.
        /// </summary>
        /// <param name="entityType">Type of the entity.</param>
        private EntityTypeScope(EntityType entityType)
        {
            // The constructor pushes, so a scope is only live from Create until Dispose.
            PushItem(entityType);
        }

        /// <summary>
        /// Gets the entity type of the innermost scope.
        /// </summary>
        /// <value>The current entity type, or <c>null</c> if no scope is active.</value>
        internal static EntityType Current
        {
            get
            {
                var stack = GetStack();
                // An empty stack means no active scope and gives null, not an exception.
                return stack.Count > 0 ? stack.Peek() : null;
            }
        }

        /// <summary>
        /// Creates a new scope.
        /// </summary>
        /// <param name="entityType">Type of the entity.</param>
        /// <returns>EntityTypeScope.</returns>
        internal static EntityTypeScope Create(EntityType entityType)
        {
            return new EntityTypeScope(entityType);
        }

        /// <summary>
        /// Dispose the scope and restore the previous one.
        /// </summary>
        /// <remarks>
        /// When using scoped information, <see cref="Dispose"/> should either be called in a <c>finally</c>
        /// clause or otherwise wrapped inside a <c>using</c> statement.
        /// </remarks>
        void IDisposable.Dispose()
        {
            if (!disposed)
            {
                // Pops whatever is on top, so scopes must be disposed in reverse order of creation
                // or an outer entry is removed.
                PopItem();
                disposed = true;
            }
        }

        /// <devdoc>
        /// Pushes the entity type onto the context's stack.
        /// </devdoc>
        private static void PushItem(EntityType entityType)
        {
            var stack = GetWritableStack();
            stack.Push(entityType);
        }

        /// <devdoc>
        /// Removes the top entity type from the context's stack.
        /// </devdoc>
        private static void PopItem()
        {
            var stack = GetWritableStack();
            stack.Pop();
            // Freeing the slot once empty keeps an empty stack from lingering in the call context;
            // the next GetStack creates a fresh one.
            if (stack.Count == 0) Clear();
        }

        /// <devdoc>
        /// Removes the stack from the current call context.
        /// </devdoc>
        private static void Clear()
        {
            // Must pick the same store GetStack used, or the stack is left in place.
            if (WorkflowRuntimeCallContext.IsAvailable())
            {
                WorkflowRuntimeCallContext.ClearData(DataSlotName);
            }
            else
            {
                CallContext.FreeNamedDataSlot(DataSlotName);
            }
        }

        /// <devdoc>
        /// Gets the stack of entity types for the current context.
        /// </devdoc>
        private static Stack<EntityType> GetStack()
        {
            Stack<EntityType> stack = null;

            // The workflow runtime context takes precedence when available; otherwise the logical
            // call context is used.
            if (WorkflowRuntimeCallContext.IsAvailable())
            {
                stack = WorkflowRuntimeCallContext.GetData<Stack<EntityType>>(DataSlotName);

                if (stack == null)
                {
                    stack = new Stack<EntityType>();
                    WorkflowRuntimeCallContext.SetData(DataSlotName, stack);
                }
            }
            else
            {
                // The logical call context flows to child calls, which then see this same stack
                // instance as the caller; writers replace it with a copy instead of changing it.
                stack = CallContext.LogicalGetData(DataSlotName) as Stack<EntityType>;

                if (stack == null)
                {
                    // Created lazily, so reading Current also leaves an empty stack in the
                    // context.
                    stack = new Stack<EntityType>();
                    CallContext.LogicalSetData(DataSlotName, stack);
                }
            }

            return stack;
        }

        /// <devdoc>
        /// Gets a stack for the current context that can be changed without affecting other flows.
        /// </devdoc>
        private static Stack<EntityType> GetWritableStack()
        {
            var stack = GetStack();

            if (!WorkflowRuntimeCallContext.IsAvailable())
            {
                var items = stack.ToArray();
                Array.Reverse(items);
                stack = new Stack<EntityType>(items);
                CallContext.LogicalSetData(DataSlotName, stack);
            }

            return stack;
        }
    }
}
