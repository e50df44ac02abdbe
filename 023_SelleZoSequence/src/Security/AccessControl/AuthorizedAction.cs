namespace SelleZo.Sequence.Security.AccessControl
{
    /// <summary>
    /// An action of an authorized component: its name, its bit in the masks and its display texts.
    /// </summary>
    public sealed class AuthorizedAction
    {
        internal AuthorizedAction(AuthorizedActionQualifiedName qualifiedName, int value, string displayName, string description, string category)
        {
            QualifiedName = qualifiedName;
            Value = value;
            DisplayName = displayName;
            Description = description;
            Category = category;
        }

        public AuthorizedActionQualifiedName QualifiedName { get; private set; }

        public string Name
        {
            get { return QualifiedName.Name; }
        }

        public int Value { get; private set; }

        public string DisplayName { get; private set; }

        public string Description { get; private set; }

        public string Category { get; private set; }

        /// <summary>
        /// The action a qualified name stands for; a name no built component declares gives an
        /// action without a bit.
        /// </summary>
        public static implicit operator AuthorizedAction(AuthorizedActionQualifiedName qualifiedName)
        {
            if (qualifiedName == null)
                return null;
            return qualifiedName.Action ?? new AuthorizedAction(qualifiedName, 0, qualifiedName.Name, null, null);
        }
    }
}
