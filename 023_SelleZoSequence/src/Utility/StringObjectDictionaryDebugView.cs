using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace SelleZo.Sequence.Utility
{
    /// <summary>
    /// Debugger view of a string-keyed dictionary: its entries as a flat array.
    /// </summary>
    internal sealed class StringObjectDictionaryDebugView
    {
        private readonly IDictionary<string, object> dictionary;

        public StringObjectDictionaryDebugView(IDictionary<string, object> dictionary)
        {
            this.dictionary = dictionary;
        }

        [DebuggerBrowsable(DebuggerBrowsableState.RootHidden)]
        public KeyValuePair<string, object>[] Items
        {
            get { return dictionary.ToArray(); }
        }
    }
}
