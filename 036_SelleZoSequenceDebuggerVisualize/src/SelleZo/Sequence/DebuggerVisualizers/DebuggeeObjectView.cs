namespace SelleZo.Sequence.DebuggerVisualizers
{
    /// <summary>
    /// One row of the quick watch: a member's name, its path from the result ("/" separated), its
    /// type's name, its value as text and the value itself.
    /// </summary>
    public class DebuggeeObjectView
    {
        public DebuggeeObjectView(string name, string path, string type, string value, object rawValue, bool canExpandCollapse)
        {
            Name = name;
            Path = path;
            Type = type;
            Value = value;
            RawValue = rawValue;
            CanExpandCollapse = canExpandCollapse;
        }

        public string Name { get; private set; }

        public string Path { get; private set; }

        public string Type { get; private set; }

        public string Value { get; private set; }

        public object RawValue { get; private set; }

        /// <summary>Whether the value has members to list (not null, not a simple value).</summary>
        public bool CanExpandCollapse { get; private set; }
    }
}
