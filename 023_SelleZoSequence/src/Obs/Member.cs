/*
 * Holds what users and groups share: lazily loaded extended properties, an email and calendar id,
 * group membership and a runtime context. The string indexer dispatches known names to typed
 * properties and sends every other name to ExtendedProperties, which a subclass fills by
 * overriding LoadExtendedProperties. That load goes through Context, which is built from
 * WorkflowRuntime.Engine unless AttachContext supplied one first.
 */
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Utility;
using System;
using System.Collections.Generic;
using System.Threading;

namespace SelleZo.Sequence.Obs {
    [Serializable]
    public abstract class Member {
    private IDictionary<string, object> properties;
    /// <summary>
    /// Not serialized, so after deserialization it is null and SyncRoot creates a fresh lock object
    /// on first use.
    /// </summary>
    [NonSerialized] private Object syncRoot;
        private GroupCollection memberOf;
        /// <summary>
        /// Not serialized; a deserialized member falls back to a context built on
        /// WorkflowRuntime.Engine.
        /// </summary>
        [NonSerialized] private ObsContext context;

        protected object SyncRoot {
            get {
                if (this.syncRoot == null) {
                    // CompareExchange stores the new object only if the field is still null, so
                    // racing threads all end up locking the same instance.
                    Interlocked.CompareExchange(ref this.syncRoot, new object(), null);
                }
                return this.syncRoot;
            }
        }

        public virtual object this[string name] {
            get {
                if (name.Equals("CalendarId", StringComparison.OrdinalIgnoreCase)) {
                    return this.CalendarId;
                } else if (name.Equals("Email", StringComparison.OrdinalIgnoreCase)) {
                    return this.Email;
                } else if (name.Equals("MemberOf", StringComparison.OrdinalIgnoreCase)) {
                    return this.MemberOf;
                } else {
                    // With the base case-insensitive dictionary, a name that is not present throws
                    // KeyNotFoundException rather than returning null.
                    return this.ExtendedProperties[name];
                }
            }
            set {
                if (name.Equals("CalendarId", StringComparison.OrdinalIgnoreCase)) {
                    this.CalendarId = (Guid)value;
                } else if (name.Equals("Email", StringComparison.OrdinalIgnoreCase)) {
                    this.Email = (string)value;
                } else if (name.Equals("MemberOf", StringComparison.CurrentCulture)) {
                    throw new ArgumentException("MemberOf is readonly.", "MemberOf");
                }
                this.ExtendedProperties[name] = value;                
            }
        }

        public IDictionary<string, object> ExtendedProperties {
            get {
                if (this.properties == null) {
                    // The second null check inside the lock lets only the first caller run
                    // LoadExtendedProperties; later callers see the loaded dictionary.
                    lock (this.SyncRoot) {
                        if (this.properties == null) {
                            this.properties = this.LoadExtendedProperties();
                        }
                    }
                }
                return this.properties;
            }
        }
        /// <summary>
        /// Gets or sets the calendar id.
        /// </summary>
        /// <value>
        /// The calendar id.
        /// </value>
        public Guid CalendarId { get; set; }
        /// <summary>
        /// Gets or sets the email.
        /// </summary>
        /// <value>
        /// The email.
        /// </value>
        public string Email { get; set; }
        /// <summary>
        /// Gets the member of.
        /// </summary>
        /// <value>
        /// The member of.
        /// </value>
        public GroupCollection MemberOf {
            get {
                if (this.memberOf == null)
                    this.memberOf = new GroupCollection(this);
                return this.memberOf;
            }
        }
        /// <summary>
        /// Gets the context.
        /// </summary>
        /// <value>
        /// The context.
        /// </value>
        internal ObsContext Context {
            get {
                if (this.context == null)
                    this.context = new ObsContext(WorkflowRuntime.Engine);
                return this.context;
            }
        }

        /// <summary>
        /// Attaches the context, this allows the member to call back into the current instance of the WorkflowRuntime.
        /// </summary>
        /// <param name="context">The context.</param>
        internal void AttachContext(ObsContext context) {
            Guard.ArgumentNotNull("context", context);
            this.context = context;
        }

        internal void SetExtendedProperties(IDictionary<string, object> properties) {
            foreach (var kvp in properties) {
                // Each pair goes through the indexer, so names like CalendarId or Email set the
                // typed properties and cast their values, while "MemberOf" throws.
                this[kvp.Key] = kvp.Value;
            }
        }

        protected virtual IDictionary<string, object> LoadExtendedProperties() {
            // The base store is empty and case-insensitive, so "Cost" and "cost" address the same
            // entry.
            return new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        }
    }
}
