/*
 * Exposes a workflow instance's variables as a string-keyed dictionary whose keys always come from
 * the variable definitions of the instance's workflow. The first read loads the stored values for
 * all defined names from the owner's store into a case-insensitive cache. Reads fall back to each
 * definition's default value. Writes update the cache and record the variable in Modified. Save
 * calls the owner's SaveVariablesInternal and clears Modified only afterwards.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace SelleZo.Sequence
{
    /// <summary>
    /// The variable values of one workflow instance, by variable name. Values are read from the
    /// store on first use; assigned values stay in Modified until Save writes them.
    /// </summary>
    public sealed class WorkflowVariableDictionary : IDictionary<string, object>
    {
        private readonly WorkflowInstance owner;
        private IDictionary<string, object> values;
        /// <summary>
        /// Keyed by definition, so repeated writes to one variable keep only the last value.
        /// </summary>
        private readonly Dictionary<WorkflowVariable, object> modified = new Dictionary<WorkflowVariable, object>();

        internal WorkflowVariableDictionary(WorkflowInstance owner)
        {
            this.owner = owner;
        }

        internal IDictionary<WorkflowVariable, object> Modified
        {
            get { return modified; }
        }

        private IEnumerable<WorkflowVariable> Definitions
        {
            get { return owner.Workflow.Variables; }
        }

        private IDictionary<string, object> Values
        {
            get
            {
                if (values == null)
                {
                    // The store is asked once, for every defined name. Later changes to the store
                    // are not seen, and a null result from the store leaves an empty cache.
                    IDictionary<string, object> stored = owner.Store.GetVariables(Definitions.Select(v => v.Name).ToList());
                    // Case-insensitive, so a key matches its cached value whatever casing the
                    // store used for the name.
                    values = new Dictionary<string, object>(stored ?? new Dictionary<string, object>(), StringComparer.OrdinalIgnoreCase);
                }
                return values;
            }
        }

        private WorkflowVariable GetDefinition(string key)
        {
            // An unknown name throws KeyNotFoundException, so reads and writes are limited to
            // defined variables.
            WorkflowVariable variable = owner.Workflow.Variables[key];
            if (variable == null)
            {
                throw new KeyNotFoundException(key);
            }
            return variable;
        }

        public object this[string key]
        {
            get
            {
                WorkflowVariable variable = GetDefinition(key);
                object value;
                // A variable the store never had yields the definition's DefaultValue. For
                // example, a variable with default 0 and no stored value reads 0.
                return Values.TryGetValue(variable.Name, out value) ? value : variable.DefaultValue;
            }
            set
            {
                WorkflowVariable variable = GetDefinition(key);
                // The write goes to the cache, so later reads see it before Save. It also goes to
                // modified, so Save knows that something changed.
                Values[variable.Name] = value;
                modified[variable] = value;
            }
        }

        /// <summary>
        /// Writes the assigned values to the store and forgets them.
        /// </summary>
        public void Save()
        {
            // When nothing has been modified, Save does not touch the store.
            if (modified.Count > 0)
            {
                owner.SaveVariablesInternal();
                // Cleared only after the owner's save returns, so if SaveVariablesInternal throws,
                // the changes stay pending.
                modified.Clear();
            }
        }

        public ICollection<string> Keys
        {
            // Keys come from the definitions, so Count and enumeration include variables that have
            // no stored value.
            get { return Definitions.Select(v => v.Name).ToList(); }
        }

        private ICollection<object> Values2
        {
            // Each value goes through the indexer, so defaults fill in for unstored variables.
            get { return Keys.Select(k => this[k]).ToList(); }
        }

        ICollection<object> IDictionary<string, object>.Values
        {
            get { return Values2; }
        }

        public int Count
        {
            get { return Definitions.Count(); }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        public bool ContainsKey(string key)
        {
            // Unlike the indexer, this returns false for an unknown name instead of throwing.
            return owner.Workflow.Variables[key] != null;
        }

        public bool TryGetValue(string key, out object value)
        {
            if (!ContainsKey(key))
            {
                value = null;
                return false;
            }
            value = this[key];
            return true;
        }

        /// <summary>
        /// Overwrites an existing value instead of throwing on a duplicate key; an undefined key
        /// still throws KeyNotFoundException.
        /// </summary>
        public void Add(string key, object value)
        {
            this[key] = value;
        }

        public void Add(KeyValuePair<string, object> item)
        {
            this[item.Key] = item.Value;
        }

        public bool Remove(string key)
        {
            // The key set is fixed by the workflow's definitions, so entries cannot be removed or
            // cleared.
            throw new NotSupportedException();
        }

        public bool Remove(KeyValuePair<string, object> item)
        {
            throw new NotSupportedException();
        }

        public void Clear()
        {
            throw new NotSupportedException();
        }

        public bool Contains(KeyValuePair<string, object> item)
        {
            object value;
            // Uses object.Equals, so boxed values compare by value.
            return TryGetValue(item.Key, out value) && Equals(value, item.Value);
        }

        public void CopyTo(KeyValuePair<string, object>[] array, int arrayIndex)
        {
            // Enumerates into a list first, which reads every value, including defaults.
            this.ToList().CopyTo(array, arrayIndex);
        }

        public IEnumerator<KeyValuePair<string, object>> GetEnumerator()
        {
            foreach (string key in Keys)
            {
                yield return new KeyValuePair<string, object>(key, this[key]);
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
