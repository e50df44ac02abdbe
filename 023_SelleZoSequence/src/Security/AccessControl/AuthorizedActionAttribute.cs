using System;

namespace SelleZo.Sequence.Security.AccessControl
{
    /// <summary>
    /// Gives the bit an action owns in the allow and deny masks.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public sealed class AuthorizedActionAttribute : Attribute
    {
        public AuthorizedActionAttribute(int value)
        {
            Value = value;
        }

        public int Value { get; private set; }
    }
}
