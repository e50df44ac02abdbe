using System;

namespace SelleZo.Sequence.Jobs.Listeners.Email
{
    /// <summary>
    /// One header of a received message, its value as text.
    /// </summary>
    [Serializable]
    public sealed class MailHeader
    {
        public MailHeader(string name, string value)
        {
            this.Name = name;
            this.Value = value;
        }

        public string Name { get; private set; }

        public string Value { get; private set; }
    }
}
