using System;

namespace SelleZo.Sequence.ComponentModel
{
    /// <summary>
    /// Thrown when a named or identified item (a form field, a task instance, a template...) is
    /// looked up and does not exist.
    /// </summary>
    [Serializable]
    public class ItemDoesNotExistException : Exception
    {
        public ItemDoesNotExistException(string message) : base(message) {}
    }
}
